/*
 * Minimal entity with an id and a name, and a constructor that fills both.
 */
namespace Selririx.Moefan.Models.Entities {
  public class NPC : BaseEntity {
    public long id;
    public string name;

    public NPC (long id, string name) {
      this.id = id;
      this.name = name;
    }
  }
}
