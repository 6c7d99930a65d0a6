// Stand-in for Microsoft.Xna.Framework.GamerServices (XNA 4.0), which MonoGame 3.8 does not have.
// XNA's gamer services are a sign-in service; here no gamer is ever signed in, so SignedInGamers
// is always empty and the game falls back to its default player name. Only the members the game
// calls are provided.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A player profile. With no sign-in service there are no instances.
    /// </summary>
    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        /// <summary>
        /// The gamers signed in on this machine: always none. Indexing it throws
        /// ArgumentOutOfRangeException, as XNA's collection does for an empty slot.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        public string DisplayName { get; }

        public string Gamertag { get; }
    }

    public sealed class SignedInGamer : Gamer
    {
        private SignedInGamer()
        {
        }
    }

    public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection()
            : base(new List<SignedInGamer>())
        {
        }
    }
}
