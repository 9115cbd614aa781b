/*
 * Daily open window built from begin and end strings; each check rebuilds an HourMinuteRange
 * anchored on DateTime.Now.
 */
namespace Selririx.Moefan.Models.Entities {
  using System;

  using Selririx.Moefan.Utils;

  public class OpenRange {
    public string begin;
    public string end;

    public HourMinuteRange GetRange () {
      return new HourMinuteRange (DateTime.Now, this.begin, this.end);
    }

    public bool IsInRange (DateTime now) {
      return GetRange ().IsInRange (now);
    }
  }
}
