using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.IO;

namespace RendaTro.GameModel
{
    /// <summary>
    /// Holds the players, cash and research points of one side, and can clone, save and load them.
    /// Player order matters: GetNearestPlayerAlive indexes a four-slot buffer by position in this
    /// list.
    /// </summary>
    public class Team
    {
        #region Constatnts

        /// <summary>
        /// Max team.
        /// </summary>
        public const int MaxTeamPlayers = 4;

        #endregion Constatnts

        #region Properties

        /// <summary>
        /// Gets the valid player count.
        /// </summary>
        /// <value>The valid player count.</value>
        public int ValidPlayerCount
        {
            // Counts every list entry, including null slots that IsDead and CalcTeamCenterPosition
            // skip.
            get { return mPlayers.Count; }
        }
        private bool mIsNetworkTeam;

        /// <summary>
        /// Gets the players contained in this team.
        /// </summary>
        /// <value>The players.</value>
        public List<Player> Players
        {
            // Returns the live list, not a copy, so callers that add or remove players change this
            // team directly.
            get { return mPlayers; }
        }
        /// <summary>
        /// In this try, there is at least one valid player in the team.
        /// </summary>
        public bool IsAtLeastOneValidPlayer
        {
            get
            {
                if (mPlayers.Count > 0)
                    return true;
                else
                    return false;
            }
        }
        private List<Player> mPlayers;

        /// <summary>
        /// Gets or sets the cash.
        /// </summary>
        /// <value>The cash.</value>
        public int Cash
        {
            get { return mCash; }
            // Negative values are clamped to zero, so spending more than is held leaves zero
            // rather than a debt. The constructor writes the field directly and skips this clamp.
            set
            {
                mCash = value;
                if (mCash < 0)
                    mCash = 0;
            }
        }
        private int mCash;
        /// <summary>
        /// Gets or sets the brains.
        /// </summary>
        /// <value>The brains.</value>
        public int Brains
        {
            get { return mBrains; }
            // Clamped to zero like Cash, and the constructor bypasses the clamp in the same way.
            set
            {
                mBrains = value;
                if (mBrains < 0)
                    mBrains = 0;
            }
        }
        private int mBrains;
        /// <summary>
        /// In Hotseat play nthe same computer so save money offline for each team
        /// </summary>
        private bool IsHotseat;
        /// <summary>
        /// For use in network mode, each client has its own.
        /// </summary>
        public Vector3 CameraPosition;
        /// <summary>
        /// Get or sets the player that is current controlled by mouse and keyboard
        /// </summary>
        public Player MouseKeyboardPlayer
        {
            get
            {
                // Resolved lazily and cached: a single player is always chosen, otherwise the
                // first non-null player with Index 0. If none matches, null is returned and the
                // search runs again on the next read.
                if (mMouseKeyboardPlayer == null)
                {
                    if (mPlayers.Count == 1)
                        mMouseKeyboardPlayer = mPlayers[0];
                    else
                    {
                        foreach (Player p in mPlayers)
                        {
                            if (p == null)
                                continue;

                            if (p.Index == 0)
                            {
                                mMouseKeyboardPlayer = p;
                                break;
                            }
                        }
                    }
                }
                return mMouseKeyboardPlayer;
            }
            set
            {
                mMouseKeyboardPlayer = value;
            }
        }
        private Player mMouseKeyboardPlayer;

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Team"/> class.
        /// </summary>
        /// <param name="players">The players.</param>
        /// <param name="cash">The cash.</param>
        /// <param name="brains">The brains.</param>
        /// <param name="isHotseat">Is the team playing on the local hotseat?</param>
        /// <param name="isNetworkTeam">Is a network team?</param>
        public Team(List<Player> players, int cash, int brains, bool isHotseat, bool isNetworkTeam)
        {
            mPlayers = players;
            mCash = cash;
            mBrains = brains;
            IsHotseat = isHotseat;
            mIsNetworkTeam = isNetworkTeam;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Team has go gun.
        /// </summary>
        /// <param name="gunId">The gun id.</param>
        /// <returns></returns>
        public bool HasEveryOneGun(int gunId)
        {
            // An empty team returns true, since no player lacks the gun.
            for (int i = 0; i < mPlayers.Count; i++)
            {
                if (!mPlayers[i].HasGun(gunId))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether [is dead].
        /// </summary>
        /// <value><c>true</c> if [is dead]; otherwise, <c>false</c>.</value>
        public bool IsDead
        {
            get
            {
                // Null slots are skipped, so a team with no players or only null entries counts as
                // dead.
                for (int i = 0; i < Players.Count; i++)
                {
                    if (mPlayers[i] == null)
                        continue;

                    if (mPlayers[i].CurrentHealth > 0f)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Makes a clone .
        /// </summary>
        /// <returns></returns>
        public Team MakeClone()
        {
            // Each player is cloned through Player.MakeClone, so the new team does not share the
            // original list. The mouse/keyboard player is not carried over and is resolved again
            // on first read.
            List<Player> pp = new List<Player>();

            for (int i = 0; i < mPlayers.Count; i++)
            {
                pp.Add(Players[i].MakeClone());
            }

            Team t = new Team(pp, mCash, mBrains, IsHotseat, mIsNetworkTeam);

            return t;

        }

        /// <summary>
        /// Writes to binary stream.
        /// </summary>
        /// <param name="bw">The bw.</param>
        public void WriteToBinaryStream(BinaryWriter bw)
        {
            // Field order here must match ReadFromBinaryStream exactly: cash, brains, player
            // count, hotseat flag, network flag, then each player.
            bw.Write(mCash);
            bw.Write(mBrains);
            bw.Write(Players.Count);
            bw.Write(IsHotseat);
            bw.Write(mIsNetworkTeam);
            for (int i = 0; i < mPlayers.Count; i++)
            {
                Players[i].WriteToBinaryStream(bw);
            }
        }

        /// <summary>
        /// Reads Team from binary stream.
        /// </summary>
        /// <param name="br">The br.</param>
        /// <returns></returns>
        public static Team ReadFromBinaryStream(BinaryReader br)
        {
            int cash = br.ReadInt32();
            int brains = br.ReadInt32();
            int playerCount = br.ReadInt32();
            bool isHotseat = br.ReadBoolean();
            bool networkTeam = br.ReadBoolean();
            List<Player> pl = new List<Player>(4);

            for (int i = 0; i < playerCount; i++)
            {
                Player p = Player.CreateFromBinaryStream(br);
                pl.Add(p);
                // The shadow matrix is rebuilt from the character type after loading, since it is
                // not part of the saved player data.
                p.ShadowScaleMatrix = Matrix.CreateScale(pl[i].CharacterType.ShadowScale);
            }

            Team team = new Team(pl, cash, brains, isHotseat, networkTeam);

            return team;
        }

        /// <summary>
        /// Gets the player for ctronller id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public Player GetPlayerForControllerId(int id)
        {
            // A network team picks its player by the local-character flag and ignores the id.
            // Otherwise the player with a matching controller id is returned. Both paths give null
            // when there is no match.
            if (mIsNetworkTeam)
            {
                foreach (Player p in mPlayers)
                {
                    if (p.IsMyLocalChar)
                        return p;
                }
            }
            else
            {
                foreach (Player p in mPlayers)
                {
                    if (p.ControllerId == id)
                        return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Reused buffer sized to MaxTeamPlayers to avoid allocating each call. A team with more
        /// than four players would index past its end.
        /// </summary>
        float[] tmpdist = new float[4];
        float smallestdistM1 = float.MaxValue;

        /// <summary>
        /// Gets the neareset player this is alive.
        /// </summary>
        /// <param name="referencePos">The reference pos.</param>
        /// <returns></returns>
        public Player GetNearestPlayerAlive(Vector3 referencePos)
        {
            for (int i = 0; i < mPlayers.Count; i++)
            {
                if (!Players[i].IsDead)
                {
                    // Dead players get float.MaxValue, which can never be strictly less than the
                    // start value, so they are never picked. If all players are dead the result is
                    // null.
                    tmpdist[i] = Math.Abs(Vector3.Distance(Players[i].DrawPosition, referencePos));
                }
                else
                {
                    tmpdist[i] = float.MaxValue;
                }
            }

            int pick = -1;
            float smallest = smallestdistM1;
            for (int i = 0; i < mPlayers.Count; i++)
            {
                if (tmpdist[i] < smallest)
                {
                    smallest = tmpdist[i];
                    pick = i;
                }
            }

            if (pick > -1)
                return Players[pick];

            return null;
        }

        /// <summary>
        /// Gets a random player from this team.
        /// </summary>
        /// <returns></returns>
        public Player GetRandomPlayer()
        {
            // Throws when the team is empty, because Next(0, 0) returns 0 and index 0 does not
            // exist.
            return mPlayers[GameUtilities.Rand.Next(0, mPlayers.Count)];
        }

        /// <summary>
        /// Calculates the team center position.
        /// </summary>
        /// <returns></returns>
        public Vector3 CalcTeamCenterPosition()
        {
            int num = 0;
            float xAdd = 0;
            float yAdd = 0;
            for (int i = 0; i < mPlayers.Count; i++)
            {
                // Averages X and Z of the non-null players; Y is always 0. With no players, num is
                // 0 and the float division gives NaN components, not an exception. For example, X
                // values 10 and 30 give a centre X of 20.
                if (Players[i] != null)
                {
                    xAdd += Players[i].DrawPosition.X;
                    yAdd += Players[i].DrawPosition.Z;
                    num++;
                }
            }
            return new Vector3(xAdd / num, 0, yAdd / num);
        }

        public float DifficultyBasicFactor
        {
            // Grows linearly with team size. One player gives 1.0, two give 1.85, four give 3.55.
            // The elite and critter factors use the same formula.
            get {return 1f + (Players.Count - 1) * 0.85f;}
        }

        public float DifficultyEliteFactor
        {
            get { return 1f +   (Players.Count - 1) * 0.85f; }
        }

        public float DifficultyCritterFactor
        {
            get { return 1f + (Players.Count - 1) * 0.85f; }
        }

        #endregion Methods
    }
}
