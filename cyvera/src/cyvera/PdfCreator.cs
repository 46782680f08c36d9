using System;
using System.Collections;

namespace cyvera
{
    /// <summary>
    /// Структура заголовков и подвалов
    /// </summary>
    public class HeaderFooterStruct
    {
        /// <summary>
        /// Header
        /// </summary>
        public ByteClass streamHeader;
        /// <summary>
        /// Footer
        /// </summary>
        public ByteClass streamFooter;
        /// <summary>
        /// Header of title page
        /// </summary>
        public ByteClass streamHeaderf;
        /// <summary>
        /// Footer of title page
        /// </summary>
        public ByteClass streamFooterf;
        /// <summary>
        /// Header of other pages
        /// </summary>
        public ByteClass streamHeaderr;
        /// <summary>
        /// Footer of other pages
        /// </summary>
        public ByteClass streamFooterr;
        /// <summary>
        /// Vertical Pozition of Header
        /// </summary>
        public float posHeaderY;
        /// <summary>
        /// Vertical Pozition of Footer
        /// </summary>
        public float posFooterY;
        /// <summary>
        /// Additive margin to header
        /// </summary>
        public float addHeaderMargin;
        /// <summary>
        /// Additive margin to footer
        /// </summary>
        public float addFooterMargin;
        /// <summary>
        /// Additive margin to header of first page
        /// </summary>
        public float addHeaderfMargin;
        /// <summary>
        /// Additive margin to footer of first page
        /// </summary>
        public float addFooterfMargin;
        /// <summary>
        /// Page-number placement values carried with this header/footer set. The copy constructor
        /// copies them along with the rest.
        /// </summary>
        public float pgnCurX;
        public float pgnCurY;
        public int pgnSize;
        /// <summary>
        /// sect
        /// </summary>
        public int sect;

        /// <summary>
        /// структура заголовков/подвлов
        /// </summary>
        public HeaderFooterStruct()
        {
            streamHeader = new ByteClass(8);
            streamFooter = new ByteClass(8);
            streamHeaderf = new ByteClass(8);
            streamFooterf = new ByteClass(8);
            streamHeaderr = new ByteClass(8);
            streamFooterr = new ByteClass(8);
            // Both default to 26. The first-page and other-page margin additions start at 0.
            // pgnCurX, pgnCurY and pgnSize are left at the language default of 0.
            posHeaderY = 26;
            posFooterY = 26;
            addHeaderMargin = 0;
            addFooterMargin = 0;
            addHeaderfMargin = 0;
            addFooterfMargin = 0;
            sect = 0;
        }

        /// <summary>
        /// копирование структуры заголовков/подвлов
        /// </summary>
        /// <param name="hf">Структура параметров текста</param>
        public HeaderFooterStruct(HeaderFooterStruct hf)
        {
            // Each header and footer buffer is a new ByteClass filled from the source, so later
            // Adds on the copy do not grow the source's buffer object, and the other way round.
            streamHeader = new ByteClass(8);
            streamHeader.Add(hf.streamHeader);
            streamFooter = new ByteClass(8);
            streamFooter.Add(hf.streamFooter);
            streamHeaderf = new ByteClass(8);
            streamHeaderf.Add(hf.streamHeaderf);
            streamFooterf = new ByteClass(8);
            streamFooterf.Add(hf.streamFooterf);
            streamHeaderr = new ByteClass(8);
            streamHeaderr.Add(hf.streamHeaderr);
            streamFooterr = new ByteClass(8);
            streamFooterr.Add(hf.streamFooterr);
            posHeaderY = hf.posHeaderY;
            posFooterY = hf.posFooterY;
            addHeaderMargin = hf.addHeaderMargin;
            addFooterMargin = hf.addFooterMargin;
            addHeaderfMargin = hf.addHeaderfMargin;
            addFooterfMargin = hf.addFooterfMargin;
            pgnCurX = hf.pgnCurX;
            pgnCurY = hf.pgnCurY;
            pgnSize = hf.pgnSize;
            sect = hf.sect;
        
        }
    }

    /// <summary>
    /// Структура параметров заливки
    /// </summary>
    public class ColorBkStruct
    {
        /// <summary>
        /// Заливка
        /// </summary>
        public int color;
        /// <summary>
        /// Положение EndItem по горизонтали
        /// </summary>
        public float bposx;
        /// <summary>
        ///Положение BeginItem по горизонтали
        /// </summary>
        public float dposx;
        /// <summary>
        /// Положение EndItem по вертикали
        /// </summary>
        public float bposy;
        /// <summary>
        /// Положение BeginItem по вертикали
        /// </summary>
        public float dposy;
        /// <summary>
        /// Показывает закрыта или нет заливка
        /// </summary>
        public int posClose;
        /// <summary>
        /// Штриховка
        /// </summary>
        public int shading;
        /// <summary>
        /// конструктор класса
        /// </summary>
        public ColorBkStruct()
        {
            color = 0;
            bposx = 0;
            bposx = 0;
            dposy = 0;
            dposy = 0;
            posClose = 0;
            // Shading defaults to 10000 when no shading is given. The position fields all stay at
            // 0 and posClose stays at 0.
            shading = 10000;
        }

        /// <summary>
        /// конструктор класса
        /// </summary>
        /// <param name="c">Заливка</param>
        /// <param name="shad">Штриховка</param>
        /// <param name="bx">Положение EndItem по горизонтали</param>
        /// <param name="ex">Положение BeginItem по горизонтали</param>
        /// <param name="by">Положение EndItem по вертикали</param>
        /// <param name="ey">Положение BeginItem по вертикали</param>
        /// <param name="posCl">Показывает закрыта или нет заливка</param>
        public ColorBkStruct(int c, int shad, float bx, float ex, float by, float ey, int posCl)
        {
            color = c;
            bposx = bx;
            dposx = ex;
            bposy = by;
            dposy = ey;
            posClose = posCl;
            shading = shad;
        }
    }

    /// <summary>
    /// Структура параметров текста
    /// </summary>
    public class TextFormat
    {
        /// <summary>
        /// Цвет
        /// </summary>
        public ArrayList arColor;
        /// <summary>
        /// заливка картинок, фигур,текста
        /// </summary>
        public ArrayList arColorBk;
        /// <summary>
        /// заливка картинок, фигур,текста
        /// </summary>
        public ArrayList arColorBk2;
        /// <summary>
        /// заливка картинок, фигур,текста
        /// </summary>
        public ArrayList arColorBkWidth;
        /// <summary>
        /// Шрифт
        /// </summary>
        public ArrayList arFont;
        /// <summary>
        /// Полужирный
        /// </summary>
        public ArrayList arBold;
        /// <summary>
        /// Курсив
        /// </summary>
        public ArrayList arItalic;
        /// <summary>
        /// Все прописные
        /// </summary>
        public ArrayList arCaps;
        /// <summary>
        /// Скрытый
        /// </summary>
        public ArrayList arV;
        /// <summary>
        /// Подчеркивание
        /// </summary>
        public ArrayList arUline;
        /// <summary>
        /// Размер шрифта в половинных пунктах
        /// </summary>
        public ArrayList arFi;
        /// <summary>
        /// Позиция табуляции
        /// </summary>
        public ArrayList arFs;
        /// <summary>
        /// Табулюция
        /// </summary>
        public ArrayList arTabTx;
        /// <summary>
        /// Позиция по вертикали
        /// </summary>
        public ArrayList arUpDn;
        /// <summary>
        /// Верхний / нижний индекс
        /// </summary>
        public ArrayList arSuperSub;
        /// <summary>
        /// Web-adress
        /// </summary>
        public ArrayList arUrlAddres;
        /// <summary>
        /// Картинка
        /// </summary>
        public ArrayList arImage;
        /// <summary>
        /// Pozition begin closed bracket
        /// </summary>
        public ArrayList arPosOpenBrackets;
        /// <summary>
        /// Pozition end closed bracket
        /// </summary>
        public ArrayList arPosCloseBrackets;
        /// <summary>
        /// Максимальное значение вертикального позиционирования вверх
        /// </summary>
        public int maxUpAdd;
        /// <summary>
        /// Максимальное значение вертикального позиционирования вниз
        /// </summary>
        public int maxDnAdd;
        /// <summary>
        /// Положение с лева текущей фигуры
        /// </summary>
        public float shpLeft;
        /// <summary>
        /// Положение с верху текущей фигуры
        /// </summary>
        public float shpTop;
        /// <summary>
        /// Положение с права текущей фигуры
        /// </summary>
        public float shpRight;
        /// <summary>
        /// Положение волет текущей фигуры
        /// </summary>
        public float shpBottom;
        /// <summary>
        /// Показывает закрыта или нет фигура
        /// </summary>
        public int shpPosClose;
        /// <summary>
        /// Положение с лева группы фигур
        /// </summary>
        public float shpGrpLeft;
        /// <summary>
        /// Положение с верху группы фигур
        /// </summary>
        public float shpGrpTop;
        /// <summary>
        /// Положение с права группы фигур
        /// </summary>
        public float shpGrpRight;
        /// <summary>
        /// Положение волет группы фигур
        /// </summary>
        public float shpGrpBottom;
        /// <summary>
        /// Показывает закрыта или нет группа фигур
        /// </summary>
        public int shpGrpPosClose;
        /// <summary>
        /// Pozition Name SP group of shape
        /// </summary>
        public int shpGrpName;
        /// <summary>
        /// Pozition inside group of shape
        /// </summary>
        public float shpPosMinPos;
        /// <summary>
        /// Result calculation value between two variasive group of shape
        /// </summary>
        public float shpRslt;
        /// <summary>
        /// maximum heigth of group shape
        /// </summary>
        public float shpMaxHeigth;
        /// <summary>
        /// RTF Drawing Object Starting Point
        /// </summary>
        public int startPosRtfImage;
        /// <summary>
        /// максимальная высота картинки в строке
        /// </summary>
        public float maxImageHeigth;
        /// <summary>
        /// Интерлиньяж
        /// </summary>
        public float lineSpacing;
        /// <summary>
        /// Интерлиньяж перед абзацем
        /// </summary>
        public float lineSpacingBeforePar;
        /// <summary>
        /// Интерлиньяж после абзаца
        /// </summary>
        public float lineSpacingAfterPar;
        /// <summary>
        /// Положение читателя Rtf-файла
        /// </summary>
        public int posRtf;
        /// <summary>
        /// Максимальная высота строки
        /// </summary>
        public int maxHeigthLine;
        /// <summary>
        /// Положение окончания последнего слова в строке
        /// </summary>
        public float posEndWordPdf;
        /// <summary>
        /// Положение ручки сдвига строки
        /// </summary>
        public float posStartLine;
        /// <summary>
        ///  Конец строки
        /// </summary>
        public Boolean endLine;
        /// <summary>
        /// Конец параграфа
        /// </summary>
        public Boolean endLinePar;
        /// <summary>
        /// Если идется перенос слова
        /// </summary>
        public Boolean endLineLine;
        /// <summary>
        /// Конец страницы
        /// </summary>
        public Boolean endPage;
        /// <summary>
        /// Вставлять линию для картинок
        /// </summary>
        public Boolean imageWrite;
        /// <summary>
        /// флаг для подсчета ширины картинки
        /// </summary>
        public Boolean imageWriteWidth;
        /// <summary>
        /// флаг для подсчета высоты картинки
        /// </summary>
        public Boolean imageWriteHeigth;
        /// <summary>
        /// Writes on image
        /// </summary>
        public int headerFooterWrite;
        /// <summary>
        /// DeleteSpaceBeginLine
        /// </summary>
        public int deleteSpaceBeginLine;
        /// <summary>
        /// Выравнивание по левой, центру, правой, по ширине
        /// </summary>
        public int alignmentText;
        /// <summary>
        /// Маргин правый и левый
        /// </summary>
        public float widthIdle;
        /// <summary>
        /// Ширина пробела
        /// </summary>
        public float spaceWidth;
        /// <summary>
        /// Имя Шрифта в Pdf-стиле
        /// </summary>
        public ByteClass fontNamePdf;
        /// <summary>
        /// символ буллета в PDF
        /// </summary>
        public ByteClass symbolPdf;
        /// <summary>
        /// headers, footers
        /// </summary>
        public ArrayList HeaderFooter;
        /// <summary>
        /// число текущей страницы в секции
        /// </summary>
        public int numPageInSect;
        /// <summary>
        /// номер секции
        /// </summary>
        public int sectNumber;
        /// <summary>
        /// массив, указывающий секции принадлежность страниц
        /// </summary>
        public ArrayList sectSbk;
        /// <summary>
        /// признак считывания параметров параграфа
        /// </summary>
        public Boolean getParamParagraph;
        /// <summary>
        /// правая и левая граница области текста страницы
        /// </summary>
        public float pageLi, pageRi;
        /// <summary>
        /// число, после которого надо вывести txt
        /// </summary>
        public int pnText;
        /// <summary>
        /// признак, для табуляции
        /// </summary>
        public int nesting;
        /// <summary>
        /// признак, для таблицы
        /// </summary>
        public int itap;
        /// <summary>
        /// признак, для таблицы
        /// </summary>
        public bool isemb;
        /// <summary>
        /// номер страницы с которой пойдет нумерация
        /// </summary>
        public int pgnStart;
        public float pgnCurX;
        public float pgnCurY;
        public int pgnSize;
        /// <summary>
        /// font page number
        /// </summary>
        public int pgnFont;
        /// <summary>
        /// номер текущей страницы
        /// </summary>
        public int pgnCurNumber;
        /// <summary>
        /// заглавие страницы
        /// </summary>
        public int pgnTitle;
        /// <summary>
        /// Alignment
        /// </summary>
        public int pgnAlignment;
        /// <summary>
        /// место для вставки номера страницы
        /// </summary>
        public int posNumPages;
        /// <summary>
        /// Place to insert page number
        /// </summary>
        public ArrayList arPosNumPages;
        /// <summary>
        /// Errors
        /// </summary>
        public Exception errors;

        /// <summary>
        /// Конструктор класса параметров текста
        /// </summary>
        public TextFormat()
        {
            arColor = new ArrayList();
            arColorBk = new ArrayList();
            arColorBk2 = new ArrayList();
            arColorBkWidth = new ArrayList();
            arFont = new ArrayList();
            arBold = new ArrayList();
            arItalic = new ArrayList();
            arCaps = new ArrayList();
            arV = new ArrayList();
            arUline = new ArrayList();
            arFi = new ArrayList();
            arFs = new ArrayList();
            arTabTx = new ArrayList();
            arUpDn = new ArrayList();
            arSuperSub = new ArrayList();
            arUrlAddres = new ArrayList();
            arImage = new ArrayList();
            HeaderFooter = new ArrayList();
            arPosOpenBrackets = new ArrayList();
            arPosCloseBrackets = new ArrayList();
            shpLeft = 0;
            shpTop = 0;
            shpRight = 0;
            shpBottom = 0;
            // -1 means no shape or shape group is open, or that no group value has been worked out
            // yet.
            shpPosClose = -1;
            shpGrpLeft = -1;
            shpGrpTop = -1;
            shpGrpRight = -1;
            shpGrpBottom = -1;
            shpGrpPosClose = -1;
            shpGrpName = -1;
            // Large starting value, so that the first real position found will be smaller.
            shpPosMinPos = 100000;
            shpRslt = -1;
            shpMaxHeigth = -1;
            symbolPdf = new ByteClass(10);
            numPageInSect = 0;
            sectNumber = 0;
            sectSbk = new ArrayList();
            posRtf = 0;
            lineSpacing = 1;
            lineSpacingBeforePar = 0;
            lineSpacingAfterPar = 0;
            maxHeigthLine = 0;
            maxUpAdd = 0;
            maxDnAdd = 0;
            posStartLine = 0;
            // All end flags start true, so the first text begins as if on a new line, paragraph
            // and page.
            endLine = true;
            endLinePar = true;
            endLineLine = true;
            endPage = true;
            imageWrite = false;
            alignmentText = 1;
            widthIdle = 0;
            // The starting mode for removing leading spaces is 2, and headerFooterWrite starts at
            // -1.
            deleteSpaceBeginLine = 2;
            pageLi = 0; pageRi = 0;
            pnText = 0;
            spaceWidth = 0;
            startPosRtfImage = 0;
            maxImageHeigth = 0;
            imageWriteWidth = false;
            imageWriteHeigth = false;
            getParamParagraph = false;
            headerFooterWrite = -1;
            nesting = 0;
            itap = 0;
            isemb = false;
            // Page numbering starts at 1 unless the document sets another start.
            pgnStart = 1;
            pgnCurX = 0;
            pgnCurY = 0;
            pgnSize = 0;
            pgnCurNumber = 0;
            pgnAlignment = 1;
            posNumPages = 0;
            arPosNumPages = new ArrayList();
            // A placeholder Exception, so errors is never null after construction.
            errors = new Exception();
        }

        /// <summary>
        /// Копирование параметров текста
        /// </summary>
        /// <param name="tf">Структура параметров текста</param>
        public void TextFormatCopy(TextFormat tf)
        {
            //Цвет
            arColor.Clear();
            // Each range is rebuilt as a new PosStruct from bpos, epos and item. After this the
            // lists do not share PosStruct objects, although item itself is passed on as it is.
            for (int i = 0; i < tf.arColor.Count; i++)
            {
                arColor.Add(new PosStruct(((PosStruct)tf.arColor[i]).bpos, ((PosStruct)tf.arColor[i]).epos, ((PosStruct)tf.arColor[i]).item));
            }

            //заливка картинок,фигур,текста
            arColorBk.Clear();
            // The values are passed in the constructor's parameter order: color, shading, bposx,
            // dposx, bposy, dposy, posClose. Reordering them would swap the begin and end
            // positions.
            for (int i = 0; i < tf.arColorBk.Count; i++)
            {
                arColorBk.Add(new ColorBkStruct(((ColorBkStruct)tf.arColorBk[i]).color, ((ColorBkStruct)tf.arColorBk[i]).shading, ((ColorBkStruct)tf.arColorBk[i]).bposx, ((ColorBkStruct)tf.arColorBk[i]).dposx, ((ColorBkStruct)tf.arColorBk[i]).bposy, ((ColorBkStruct)tf.arColorBk[i]).dposy, ((ColorBkStruct)tf.arColorBk[i]).posClose));
            }

            arColorBk2.Clear();
            for (int i = 0; i < tf.arColorBk2.Count; i++)
            {
                arColorBk2.Add(new ColorBkStruct(((ColorBkStruct)tf.arColorBk2[i]).color, ((ColorBkStruct)tf.arColorBk2[i]).shading, ((ColorBkStruct)tf.arColorBk2[i]).bposx, ((ColorBkStruct)tf.arColorBk2[i]).dposx, ((ColorBkStruct)tf.arColorBk2[i]).bposy, ((ColorBkStruct)tf.arColorBk2[i]).dposy, ((ColorBkStruct)tf.arColorBk2[i]).posClose));
            }

            arColorBkWidth.Clear();
            for (int i = 0; i < tf.arColorBkWidth.Count; i++)
            {
                arColorBkWidth.Add(new ColorBkStruct(((ColorBkStruct)tf.arColorBkWidth[i]).color, ((ColorBkStruct)tf.arColorBkWidth[i]).shading, ((ColorBkStruct)tf.arColorBkWidth[i]).bposx, ((ColorBkStruct)tf.arColorBkWidth[i]).dposx, ((ColorBkStruct)tf.arColorBkWidth[i]).bposy, ((ColorBkStruct)tf.arColorBkWidth[i]).dposy, ((ColorBkStruct)tf.arColorBkWidth[i]).posClose));
            }

            //Шрифт
            arFont.Clear();
            for (int i = 0; i < tf.arFont.Count; i++)
            {
                arFont.Add(new PosStruct(((PosStruct)tf.arFont[i]).bpos, ((PosStruct)tf.arFont[i]).epos, ((PosStruct)tf.arFont[i]).item));
            }

            //Полужирный
            arBold.Clear();
            for (int i = 0; i < tf.arBold.Count; i++)
            {
                arBold.Add(new PosStruct(((PosStruct)tf.arBold[i]).bpos, ((PosStruct)tf.arBold[i]).epos, ((PosStruct)tf.arBold[i]).item));
            }

            //Курсив
            arItalic.Clear();
            for (int i = 0; i < tf.arItalic.Count; i++)
            {
                arItalic.Add(new PosStruct(((PosStruct)tf.arItalic[i]).bpos, ((PosStruct)tf.arItalic[i]).epos, ((PosStruct)tf.arItalic[i]).item));
            }

            //Все прописные
            arCaps.Clear();
            for (int i = 0; i < tf.arCaps.Count; i++)
            {
                arCaps.Add(new PosStruct(((PosStruct)tf.arCaps[i]).bpos, ((PosStruct)tf.arCaps[i]).epos, ((PosStruct)tf.arCaps[i]).item));
            }

            //Скрытый
            arV.Clear();
            for (int i = 0; i < tf.arV.Count; i++)
            {
                arV.Add(new PosStruct(((PosStruct)tf.arV[i]).bpos, ((PosStruct)tf.arV[i]).epos, ((PosStruct)tf.arV[i]).item));
            }

            //Подчеркивание
            arUline.Clear();
            for (int i = 0; i < tf.arUline.Count; i++)
            {
                arUline.Add(new PosStruct(((PosStruct)tf.arUline[i]).bpos, ((PosStruct)tf.arUline[i]).epos, ((PosStruct)tf.arUline[i]).item));
            }

            //Размер шрифта в половинных пунктах
            arFi.Clear();
            for (int i = 0; i < tf.arFi.Count; i++)
            {
                arFi.Add(new PosStruct(((PosStruct)tf.arFi[i]).bpos, ((PosStruct)tf.arFi[i]).epos, ((PosStruct)tf.arFi[i]).item));
            }

            //Позиция табуляции
            arFs.Clear();
            for (int i = 0; i < tf.arFs.Count; i++)
            {
                arFs.Add(new PosStruct(((PosStruct)tf.arFs[i]).bpos, ((PosStruct)tf.arFs[i]).epos, ((PosStruct)tf.arFs[i]).item));
            }

            //Позиция по вертикали
            arUpDn.Clear();
            for (int i = 0; i < tf.arUpDn.Count; i++)
            {
                arUpDn.Add(new PosStruct(((PosStruct)tf.arUpDn[i]).bpos, ((PosStruct)tf.arUpDn[i]).epos, ((PosStruct)tf.arUpDn[i]).item));
            }

            //Верхний / нижний индекс
            arSuperSub.Clear();
            for (int i = 0; i < tf.arSuperSub.Count; i++)
            {
                arSuperSub.Add(new PosStruct(((PosStruct)tf.arSuperSub[i]).bpos, ((PosStruct)tf.arSuperSub[i]).epos, ((PosStruct)tf.arSuperSub[i]).item));
            }

            //Web-adress
            arUrlAddres.Clear();
            for (int i = 0; i < tf.arUrlAddres.Count; i++)
            {
                // A new UrlStruct gets a fresh buffer. Its address list is cleared and then takes
                // one ByteClass filled from the source address.
                UrlStruct iTmp = new UrlStruct();
                ByteClass bsTmp = new ByteClass();
                iTmp.UrlAddres.Clear();
                bsTmp.Add(((UrlStruct)tf.arUrlAddres[i]).UrlAddres);
                iTmp.UrlAddres.Add(bsTmp);
                iTmp.bposx = ((UrlStruct)tf.arUrlAddres[i]).bposx;
                iTmp.eposx = ((UrlStruct)tf.arUrlAddres[i]).eposx;
                iTmp.bposy = ((UrlStruct)tf.arUrlAddres[i]).bposy;
                iTmp.eposy = ((UrlStruct)tf.arUrlAddres[i]).eposy;
                iTmp.posClose = ((UrlStruct)tf.arUrlAddres[i]).posClose;
                arUrlAddres.Add(iTmp);
            }

            //Метод копирования картинки
            arImage.Clear();
            for (int i = 0; i < tf.arImage.Count; i++)
            {
                // A new ImgStruct is made from the source's positions, size, ePosRtf and type. The
                // image value is passed along as it is.
                arImage.Add(new ImgStruct(((ImgStruct)tf.arImage[i]).bposx, ((ImgStruct)tf.arImage[i]).bposy, ((ImgStruct)tf.arImage[i]).dposx, ((ImgStruct)tf.arImage[i]).dposy,
                                          ((ImgStruct)tf.arImage[i]).width, ((ImgStruct)tf.arImage[i]).heigth,
                                          ((ImgStruct)tf.arImage[i]).ePosRtf, ((ImgStruct)tf.arImage[i]).typeImage, ((ImgStruct)tf.arImage[i]).image));
            }

            HeaderFooter.Clear();
            for (int i = 0; i < tf.HeaderFooter.Count; i++)
            {
                // Each header/footer set goes through the HeaderFooterStruct copy constructor, so
                // its byte buffers are new ones.
                HeaderFooter.Add(new HeaderFooterStruct((HeaderFooterStruct)tf.HeaderFooter[i]));
            }

            sectSbk.Clear();
            for (int i = 0; i < tf.sectSbk.Count; i++)
            {
                // Entries are added as they are. Boxed values are copied, but reference entries
                // are shared with the source.
                sectSbk.Add(tf.sectSbk[i]);
            }

            arPosNumPages.Clear();
            for (int i = 0; i < tf.arPosNumPages.Count; i++)
            {
                arPosNumPages.Add(tf.arPosNumPages[i]);
            }

            arPosOpenBrackets.Clear();
            for (int i = 0; i < tf.arPosOpenBrackets.Count; i++)
            {
                arPosOpenBrackets.Add(tf.arPosOpenBrackets[i]);
            }

            arPosCloseBrackets.Clear();
            for (int i = 0; i < tf.arPosCloseBrackets.Count; i++)
            {
                arPosCloseBrackets.Add(tf.arPosCloseBrackets[i]);
            }

            arTabTx.Clear();
            for (int i = 0; i < tf.arTabTx.Count; i++)
            {
                // Every tab stop must be a boxed float; any other type throws InvalidCastException
                // here.
                arTabTx.Add((float)tf.arTabTx[i]);
            }

            // The bullet symbol bytes are copied into this instance's own buffer, not taken as a
            // reference.
            symbolPdf.Clear();
            symbolPdf.Add(tf.symbolPdf);

            //Интерлиньяж
            lineSpacing = tf.lineSpacing;
            lineSpacingBeforePar = tf.lineSpacingBeforePar;
            lineSpacingAfterPar = tf.lineSpacingAfterPar;
            //Положение читателя Rtf-файла
            posRtf = tf.posRtf;
            //Максимальная высота строки
            maxHeigthLine = tf.maxHeigthLine;
            //Максимальное значение вертикального позиционирования
            maxUpAdd = tf.maxUpAdd;
            maxDnAdd = tf.maxDnAdd;
            //Положение oкончания последнего слова в строке
            posEndWordPdf = tf.posEndWordPdf;
            //Положение ручки сдвига строки
            posStartLine = tf.posStartLine;
            // Конец строки
            endLine = tf.endLine;
            //Конец параграфа
            endLinePar = tf.endLinePar;
            //Если идет перенос слова
            endLineLine = tf.endLineLine;
            //Конец страницы
            endPage = tf.endPage;
            //Признак вывода линии для картинок
            imageWrite = tf.imageWrite;
            //Выравнивание по левой, центру, правой, по ширине
            alignmentText = tf.alignmentText;
            //Маргин правый и левый
            widthIdle = tf.widthIdle;
            //Ширина пробела
            spaceWidth = tf.spaceWidth;
            //Имя шрифта в Pdf-стиле
            fontNamePdf = tf.fontNamePdf;
            //Левая и правая граница текста(страницы)
            pageLi = tf.pageLi;
            pageRi = tf.pageRi;
            //Число, после которого надо вывести Txt без оформления
            pnText = tf.pnText;
            // Image, paragraph, section and table state is copied so a saved format can restore
            // the reader's position.
            startPosRtfImage = tf.startPosRtfImage;
            maxImageHeigth = tf.maxImageHeigth;
            imageWriteWidth = tf.imageWriteWidth;
            imageWriteHeigth = tf.imageWriteHeigth;
            headerFooterWrite = tf.headerFooterWrite;
            getParamParagraph = tf.getParamParagraph;
            sectNumber = tf.sectNumber;
            nesting = tf.nesting;
            itap = tf.itap;
            isemb = tf.isemb;
            numPageInSect = tf.numPageInSect;
            // pgnTitle, pgnAlignment, arPosNumPages' parallel fields and errors are not assigned
            // here, so the target keeps its own values for those.
            pgnStart = tf.pgnStart;
            pgnCurX = tf.pgnCurX;
            pgnCurY = tf.pgnCurY;
            pgnSize = tf.pgnSize;
            pgnFont = tf.pgnFont;
            pgnCurNumber = tf.pgnCurNumber;
            posNumPages = tf.posNumPages;
            // Shape and shape-group geometry, including the -1 "not set" markers and the 100000
            // minimum start, is copied exactly, so searches that were in progress go on unchanged.
            shpLeft = tf.shpLeft;
            shpTop = tf.shpTop;
            shpRight = tf.shpRight;
            shpBottom = tf.shpBottom;
            shpPosClose = tf.shpPosClose;
            shpGrpLeft = tf.shpGrpLeft;
            shpGrpTop = tf.shpGrpTop;
            shpGrpRight = tf.shpGrpRight;
            shpGrpBottom = tf.shpGrpBottom;
            shpGrpPosClose = tf.shpGrpPosClose;
            shpGrpName = tf.shpGrpName;
            shpPosMinPos = tf.shpPosMinPos;
            shpRslt = tf.shpRslt;
            shpMaxHeigth = tf.shpMaxHeigth;
        }
    }
}
