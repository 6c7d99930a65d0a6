#region Using Statements
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace RendaTro.GameModel
{
    /// <summary>
    /// whereas SpawnInfo contains where the zombies actually will spawn
    /// the SpawnEvent contains what event types are available at what times
    /// </summary>
    public class SpawnEvent
    {
        /// <summary>
        /// index at spawnevents array
        /// </summary>

        public int Id;

        /// <summary>
        /// Spawn Event Name
        /// </summary>
        public string Name;
        /// <summary>
        /// Text kept with the event alongside Name. This class is a plain field holder with no
        /// logic of its own, so any rules on the hours, wave values and the five numbered enemy
        /// groups are applied by whatever code reads it.
        /// </summary>
        public string Message;

        /// <summary>
        /// Time of day when spawn event chance begins; between 0..24 hours
        /// </summary>
        public int StartAtDay;

        /// <summary>
        /// Time of day when spawn event is no longer available; after this spawn event hour, if in an expired spawn event time period, the all zombies of the group will spawn
        /// if spawn event is selected, between 0..24 hours
        /// </summary>
        public int EndAtDay;


        /// <summary>
        /// If 0 spawn all zombies in event off a spawnpoint. If larger 0, zombies will spawn over a waveTime as long as waves are left or until EndAtHour is reached and all remaining zombies will spawn at last spawn point
        /// </summary>
        public float WaveTime;

        /// <summary>
        /// template.TimeEventWaveTime seconds
        /// </summary>
        public int WaveCount;




        /// <summary>
        /// zombie type #1 as ZType enum
        /// </summary>
        public int ZombieTypeId1;

        /// <summary>
        /// zombie type min count of type #1
        /// </summary>
        public int ZombieTypeCountMin1;

        /// <summary>
        /// zombie type max count of type #1
        /// </summary>
        public int ZombieTypeCountMax1;

        /// <summary>
        /// whether certain types spawn aggressive
        /// </summary>
        public bool IsStartAggroPlayer1;

        /// <summary>
        /// factor of spawn ring of type #1
        /// </summary>
        public float SpawnRadiusFactor1;

        /// <summary>
        /// spawn region as value from enum SpawnDirection
        /// </summary>
        public SpawnDirection SpawnRegion1;
        

        /// <summary>
        /// zombie type #2 as ZType enum
        /// </summary>
        public int ZombieTypeId2;

        /// <summary>
        /// zombie type min count of type #2
        /// </summary>
        public int ZombieTypeCountMin2;

        /// <summary>
        /// zombie type max count of type #2
        /// </summary>
        public int ZombieTypeCountMax2;

        /// <summary>
        /// whether certain types spawn aggressive
        /// </summary>
        public bool IsStartAggroPlayer2;

        /// <summary>
        /// factor of spawn ring of type #2
        /// </summary>
        public float SpawnRadiusFactor2;

        /// <summary>
        /// spawn direction as value from enum SpawnDirection
        /// </summary>
        public SpawnDirection SpawnRegion2;


        /// <summary>
        /// zombie type #3 as ZType enum
        /// </summary>
        public int ZombieTypeId3;

        /// <summary>
        /// zombie type min count of type #3
        /// </summary>
        public int ZombieTypeCountMin3;

        /// <summary>
        /// zombie type max count of type #3
        /// </summary>
        public int ZombieTypeCountMax3;

        /// <summary>
        /// whether certain types spawn aggressive
        /// </summary>
        public bool IsStartAggroPlayer3;

        /// <summary>
        /// factor of spawn ring of type #3
        /// </summary>
        public float SpawnRadiusFactor3;

        /// <summary>
        /// spawn direction as value from enum SpawnDirection
        /// </summary>
        public SpawnDirection SpawnRegion3;


        /// <summary>
        /// zombie type #4 as ZType enum
        /// </summary>
        public int ZombieTypeId4;

        /// <summary>
        /// zombie type min count of type #4
        /// </summary>
        public int ZombieTypeCountMin4;

        /// <summary>
        /// zombie type max count of type #4
        /// </summary>
        public int ZombieTypeCountMax4;

        /// <summary>
        /// whether certain types spawn aggressive
        /// </summary>
        public bool IsStartAggroPlayer4;

        /// <summary>
        /// factor of spawn ring of type #4
        /// </summary>
        public float SpawnRadiusFactor4;

        /// <summary>
        /// spawn direction as value from enum SpawnDirection
        /// </summary>
        public SpawnDirection SpawnRegion4;


        /// <summary>
        /// zombie type #5 as ZType enum
        /// </summary>
        public int ZombieTypeId5;

        /// <summary>
        /// zombie type min count of type #5
        /// </summary>
        public int ZombieTypeCountMin5;

        /// <summary>
        /// zombie type max count of type #5
        /// </summary>
        public int ZombieTypeCountMax5;

        /// <summary>
        /// whether certain types spawn aggressive
        /// </summary>
        public bool IsStartAggroPlayer5;

        /// <summary>
        /// factor of spawn ring of type #5
        /// </summary>
        public float SpawnRadiusFactor5;

        /// <summary>
        /// spawn direction as value from enum SpawnDirection
        /// </summary>
        public SpawnDirection SpawnRegion5;

    }
}
