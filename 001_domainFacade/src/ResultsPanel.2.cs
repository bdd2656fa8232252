using System;
using System.Windows.Forms;

public partial class ResultsPanel : UserControl
{
    [Serializable]
    public partial struct NodeKey
    {
        private ulong bti;
        private BackendService.ItemNode.ItemKind btj;

        public NodeKey(ulong uid, BackendService.ItemNode.ItemKind type)
        {
            bti = uid;
            btj = type;
        }

        public ulong NodeId() { return bti; }
        public BackendService.ItemNode.ItemKind NodeType() { return btj; }
    }
}
