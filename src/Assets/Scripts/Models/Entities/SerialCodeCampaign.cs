/*
 * Serial code campaign with an id, a title, and open and close times kept as strings.
 */
namespace Selririx.Moefan.Models.Entities {
  using System;
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class SerialCodeCampaign : BaseEntity {
    public long id;
    public string title;
    public string openTime;
    public string closeTime;

    /// <summary>
    /// Parsed by the inherited Parse on every read; CloseTime does the same.
    /// </summary>
    public DateTime OpenTime {
      get {
        return this.Parse (this.openTime);
      }
    }

    public DateTime CloseTime {
      get {
        return this.Parse (this.closeTime);
      }
    }
  }
}
