/*
 * Lightweight monster reference used as a recipe material, which resolves its element string
 * through Elements.GetElement.
 */
namespace Selririx.Moefan.Models.Entities {
  public class MaterialMonster {
    public long id;
    public string name;
    public int rarity;
    public string element;

    public Element GetElement () {
      return Elements.GetElement (this.element);
    }
  }
}
