/*
 * Holds list-formatting values in public fields, built either with fixed defaults or as a
 * field-by-field copy of another instance.
 */
namespace cyvera {
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
  public class ListText {
    public int posCloseList;
    public int levelMargin;
    public int numLevel;
    public int type;
    public float listTextFi;
    public float listTextLi;

    public ListText(){
      posCloseList = 0; levelMargin = 0; numLevel = -1; type = 1; listTextFi = 0.0f; listTextLi = 0;
    }

    /// <summary>
    /// Copies all six fields by value, so later changes to either object do not affect the other; a
    /// null argument throws NullReferenceException.
    /// </summary>
    public ListText(ListText lt){
      posCloseList = lt.posCloseList; levelMargin = lt.levelMargin; numLevel = lt.numLevel;
      type = lt.type; listTextLi = lt.listTextLi; listTextFi = lt.listTextFi;
    }
  }
}
