/*
 * Pairs one element with a rate as a mutable entry in a monster's resist list.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle
{
  public class MonsterElementResist
  {
    public MonsterElementResist(Element element, Rate rate)
    {
      this.Element = element;
      this.Rate = rate;
    }

    public Element Element { get; set; }
    public Rate Rate { get; set; }
  }
}
