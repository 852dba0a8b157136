// Stands in for XNA 4.0's Microsoft.Xna.Framework.Net PacketWriter and PacketReader, which MonoGame
// does not have: a binary writer and a binary reader over memory.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    #region PacketWriter
    /// <summary>
    /// Writes a packet into memory.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }
    }
    #endregion

    #region PacketReader
    /// <summary>
    /// Reads a packet from memory.
    /// </summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }
    }
    #endregion
}
