using Resources;

namespace zalrator.WireInConduit
{
    public partial class SuperWire
    {
        /// <summary>
        /// The size shown for a wire without a cable size (023's copy of this class)
        /// </summary>
        public string NoneCableSizeName => StringTable.Text98();
    }
}
