/*
 * Enables the first point hearts in list order and disables the rest. With five hearts, a point of
 * 3 lights three, 0 or less lights none, and 9 lights all five.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Date
{
  public class DatePointHeartsController : SelririxMonoBehaviour
  {
    public List<Image> datePointOnHearts;

    public void SetDatePoints(int point)
    {
      foreach (var o in this.datePointOnHearts)
      {
        o.enabled = false;
      }
      var onCount = point;
      foreach (var o in this.datePointOnHearts)
      {
        if (onCount < 1) break;
        o.enabled = true;
        onCount -= 1;
      }
    }
  }
}
