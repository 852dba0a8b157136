/*
 * Stores the name an asset is built with and returns it from ToString, so assets print as their
 * names.
 */
namespace LorreNor.KingSwing {
    #region Using Statements
    #endregion

    public abstract class Asset {
        public Asset(string name) {
            Name = name;
        }

        public string Name { get; internal set; }

        public override string ToString() {
            return Name;
        }
    } // LorreNor.KingSwing.Asset class
} // LorreNor.KingSwing namespace
