using System;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Identifier of a tree model in the <see cref="Forest"/>; the host builds it from its native tree id.
    /// </summary>
    [Serializable]
    public struct TreeID : IEquatable<TreeID>
    {
        private readonly int _value;

        public TreeID(int value)
        {
            _value = value;
        }

        public int Value => _value;

        public bool Equals(TreeID other) => _value == other._value;

        public override bool Equals(object obj) => obj is TreeID other && Equals(other);

        public override int GetHashCode() => _value;

        public static bool operator ==(TreeID left, TreeID right) => left.Equals(right);

        public static bool operator !=(TreeID left, TreeID right) => !left.Equals(right);

        public override string ToString() => _value.ToString();
    }
}
