namespace GiftBox.Core {
    /// <summary>
    /// Named only by VersionContractImpl.
    /// </summary>
    internal class VersionContract {
        internal class VersionContractResult { }

        internal class VersionContractInfo { }
    }
}
