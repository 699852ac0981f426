namespace PlayerViewPluginNS {
    using System;
    using System.Collections;
    using System.ComponentModel;

    /// <summary>
    /// Sorts players by shirt number as a number, so 20 comes after 19; numbers that are not
    /// numbers sort after those that are, by text.
    /// </summary>
    public class PlayerComparerByNumber : IComparer {
        public ListSortDirection Direction { get; private set; }

        public PlayerComparerByNumber(ListSortDirection direction) {
            this.Direction = direction;
        }

        public int Compare(object x, object y) {
            string numberX = (x as PlayerInfo)?.Number;
            string numberY = (y as PlayerInfo)?.Number;
            int valueX, valueY;
            bool isNumberX = int.TryParse(numberX, out valueX);
            bool isNumberY = int.TryParse(numberY, out valueY);
            int result = (isNumberX && isNumberY) ? valueX.CompareTo(valueY)
                : (isNumberX != isNumberY) ? (isNumberX ? -1 : 1)
                : string.Compare(numberX, numberY, StringComparison.Ordinal);
            return this.Direction == ListSortDirection.Ascending ? result : -result;
        }
    }
}
