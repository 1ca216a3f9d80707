// Stand-in for Mvb.Core's arguments of a collection update.
namespace Mvb.Core.Args
{
    /// <summary>
    /// These describe a collection update and which item changed.
    /// </summary>
    public enum MvbUpdateAction
    {
        Add,
        Update
    }

    public class MvbCollectionItemChanged
    {
        public int Index { get; set; }
    }

    public class MvbCollectionUpdateArgs
    {
        public MvbUpdateAction MvbUpdateAction { get; set; }
        public MvbCollectionItemChanged MvbCollectionItemChanged { get; set; }
    }
}
