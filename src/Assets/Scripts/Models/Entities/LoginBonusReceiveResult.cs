/*
 * Result of receiving a login bonus: the user, an optional main item and event item, and a list of
 * donations. The nested Donation turns its kind string into an enum. The two getters wrap the
 * nullable items as Option values, so callers branch on presence instead of checking for null.
 */
namespace Selririx.Moefan.Models.Entities {
  using System.Collections.Generic;
  using System.ComponentModel;
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils;
  using Selririx.Moefan.Utils.Attributes;
  using Selririx.Moefan.Utils.Extensions;

  [EntityCoder]
  public class LoginBonusReceiveResult {
    public User user;
    public Result mainItem;
    public Result eventItem;
    public List<Donation> donations;

    [EnumString(typeof(Donation.Kind))]
    public class Donation {
      public enum Kind {
        GachaPoint,
      }

      public string kind;
      public long amount;

      public Donation.Kind GetKind() {
        return GetKind (kind);
      }

      /// <summary>
      /// The match is exact and case-sensitive: only "GachaPoint" maps, and any other string, null
      /// included, falls to default and throws InvalidEnumArgumentException.
      /// </summary>
      public static Kind GetKind (string name) {
        switch (name) {
        case "GachaPoint":
          return Donation.Kind.GachaPoint;
        default:
          throw new InvalidEnumArgumentException (name);
        }
      }
    }

    public class Result {
      public long id;
      public string message;
      public string voiceId;
      public UserPresent userPresent;
    }

    /// <summary>
    /// Returns None when mainItem is null, otherwise Some wrapping that same object; GetEventItem
    /// applies the same rule to eventItem.
    /// </summary>
    public Option<Result> GetMainItem()   {
      if (this.mainItem == null) return new None<Result>();
      return new Some<Result>(this.mainItem);
    }
    public Option<Result> GetEventItem()   {
      if (this.eventItem == null) return new None<Result>();
      return new Some<Result>(this.eventItem);
    }
  }
}
