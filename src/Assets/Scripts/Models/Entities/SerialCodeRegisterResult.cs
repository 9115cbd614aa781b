/*
 * Result of registering a serial code, holding the resulting user present.
 */
namespace Selririx.Moefan.Models.Entities {
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class SerialCodeRegisterResult : BaseEntity {
    public UserPresent userPresent;
  }
}
