/*
 * Single-field record holding, as a DateTime, when notices were last read.
 */
namespace Selririx.Moefan.Models.Entities {
  using System;
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class NoticeStatus {
    public DateTime lastReadAt;
  }
}
