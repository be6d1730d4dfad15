using System.Collections.Generic;

namespace ObriTro
{
    /// <summary>
    /// Base of a saved player. The one dirty flag is reached under both names, IsDirty and
    /// is_dirty.
    /// </summary>
    public class Player
    {
        protected bool is_dirty;

        public bool IsDirty
        {
            get { return is_dirty; }
            set { is_dirty = value; }
        }

        public virtual Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>();
        }

        public virtual void FromDict(DictionaryExtended info)
        {
        }
    }

    /// <summary>
    /// Reads a saved player from a slot.
    /// </summary>
    public interface IGameState
    {
        Player GetPlayer(int slotID);
    }
}
