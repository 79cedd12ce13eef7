/*
 * Holds a pair of integers, TreeObjType and TreeObjMod, as one value that is compared field by
 * field.
 */
namespace GuiElements.Common
{
    public struct TreeObjAvatar
    {
        public int TreeObjType;
        public int TreeObjMod;

        public static bool operator ==(TreeObjAvatar a, TreeObjAvatar b)
        {
            return ((a.TreeObjType == b.TreeObjType) && (a.TreeObjMod == b.TreeObjMod));
        }

        public static bool operator !=(TreeObjAvatar a, TreeObjAvatar b)
        {
            return !(a == b);
        }

        /// <summary>
        /// ValueType's Equals and hash code work from the field values, so Equals gives the same
        /// result as ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
