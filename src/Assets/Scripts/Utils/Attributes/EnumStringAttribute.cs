/*
 * Marks a class with an enum Type; the readonly field exposes the constructor argument to code
 * that reads the attribute by reflection.
 */
namespace Selririx.Moefan.Utils.Attributes
{
    using System;

    /// <summary>
    /// エンティティが文字列で持つ列挙型を示す
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EnumStringAttribute : Attribute
    {
        public readonly Type EnumType;

        public EnumStringAttribute(Type enumType)
        {
            this.EnumType = enumType;
        }
    }
}
