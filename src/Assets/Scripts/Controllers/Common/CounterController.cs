/*
 * Numeric text label with an optional upper cap. Num holds the target value and CurrentNum the
 * value shown. SetNum caps the value, shows it at once and raises onSetNum. AddNum with a positive
 * time sets Num at once but animates the shown value in a coroutine. The coroutine raises onSetNum
 * each time the shown integer changes and raises onAddNumAfter at the end. IsRequestedToForward
 * makes a running animation jump to its final value.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using Selririx;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Common {
  public class CounterController : SelririxMonoBehaviour {
    public Text text;
    public string numSuffix = string.Empty;
    public int initialNum;
    public bool isShowingPlusSign;
    public bool isShowingComma;
    public Option<long> MaxNum;

    public bool IsRequestedToForward {
      get;
      set;
    }


    public long Num {
      get;
      private set;
    }
    public long CurrentNum {
      get;
      private set;
    }

    public event System.Action<long> onSetNum = (num) => {};
    public event System.Action<long, long, long> onAddNumAfter = (startNum, deltaNum, finalNum) => {};

    void Awake() {
      IsRequestedToForward = false;
      // Awake clears the cap, so a cap must be set after Awake; initialNum is shown without a cap.
      MaxNum = new None<long>();
      SetNum(initialNum);
    }

    /// <summary>
    /// Caps only from above, with no lower bound. With a cap of 999, 1200 becomes 999 and -5 stays
    /// -5.
    /// </summary>
    long LimitNumAsMax(long num) {
      return MaxNum.Map((maxNum) => {
        return StructUtil.Wrap(num > maxNum ? maxNum : num);
      }).GetOrElse(num);
    }

    public void SetNum(long num) {
      Num = LimitNumAsMax(num);
      SetTextNum(Num);
      onSetNum(Num);
    }
    public void AddNum(long deltaNum, float time = 0) {
      var startNum = Num;
      var finalNum = LimitNumAsMax(Num + deltaNum);
      // A time of zero or less shows the final value at once, and onAddNumAfter is not raised.
      if (time <= 0) {
        SetNum(finalNum);
      } else {
        // Num holds the final value right away, while CurrentNum lags behind it until the
        // animation ends.
        Num = finalNum;
        AddTextNum(startNum, deltaNum, time);
      }
    }

    string FormatNum(long num) {
      // The format groups thousands with the current culture's separator. For example, 1500 with
      // the plus sign on and suffix "G" becomes "+1,500G". Zero and negative numbers get no plus
      // sign.
      var numString = isShowingComma ? string.Format("{0:#,0}", num) : num.ToString();
      if (isShowingPlusSign && num > 0) {
        numString = "+" + numString;
      }
      return numString + numSuffix;
    }

    void SetTextNum(long num) {
      CurrentNum = num;
      if (text != null) {
        text.text = FormatNum(CurrentNum);
      }
    }

    void AddTextNum(long startNum, long deltaNum, float time) {
      StartCoroutine(DoAddTextNum(startNum, deltaNum, time));
    }

    IEnumerator DoAddTextNum(long startNum, long deltaNum, float time) {
      // The rate is in units per second; a delta of 300 over 1.0 seconds counts 300 per second.
      var nps = deltaNum / time;
      double start = startNum;
      // The end value is capped, so counting toward a capped value stops at the cap.
      double end = LimitNumAsMax(startNum + deltaNum);
      System.Func<bool> checker = null;
      // When start equals end, neither check holds, so a delta of zero skips the loop and
      // completes during the AddNum call.
      if (start < end) {
        checker = () => { return start < end; };
      } else {
        checker = () => { return start > end; };
      }
      var prevNum = startNum;
      var currentNum = startNum;
      while(checker()) {
        // A forward request leaves the loop, and the code below shows the final value.
        if (IsRequestedToForward) {
          break;
        }
        prevNum = currentNum;
        currentNum = (long)start;
        if (currentNum != prevNum) {
          SetTextNum(currentNum);
          onSetNum(currentNum);
        }
        // Steps by the TimeManager's delta time, so the count follows that clock and not real
        // frames.
        start += nps * SceneSelririxMonoBehaviour<TimeManager>.Instance.DeltaTime;
        yield return new WaitForEndOfFrame();
      }
      // The final display is always Num, even when the loop stepped past the end or was cut short.
      SetTextNum(Num);
      onSetNum(Num);
      onAddNumAfter(startNum, deltaNum, Num);
    }
  }
}
