using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;

namespace BadAtomXNA
{
    /// <summary>
    /// The struct is serialized to XML by EnemyList, so its public fields and their names form the
    /// file format.
    /// </summary>
    public struct Enemy
    {
        public string name;  // name of the enemy
        public string group; // group of enemy e.g. something must blow up and release them all
        public string type;  // enemy type - used to find resources and
        public float speed;  // base speed modifier
        public float spawnTime; // When this enemy will spawn
        public float collisionRadius; //safety net collision radius, for non-sphere enemy models

        // events for a spawn trigger etc...
        public int spawnEvent; // when this spawns, trigger event with id
        public int deathEvent; // when this dies, trigger event with id

        // Waypoint controls
        public string WaypointsFile;
        /// <summary>
        /// These are float factors loaded from the definition file.
        /// </summary>
        public float negateX;
        public float negateY;
        public float negateZ;

        // load from definition
		public Enemy(string enemyName, string enemyGroup, string enemyType, float enemySpeed, float enemySpawnTime, float enemyCollisionRad,
			int enemySpawnEvent, int enemyDeathEvent, string EnemyWayptsFile, float enemyNegateX, float enemyNegateY, float enemyNegateZ) 
		{
            name = enemyName;
            group = enemyGroup;
            type = enemyType;
            speed = enemySpeed;
            spawnTime = enemySpawnTime;
            collisionRadius = enemyCollisionRad;
            spawnEvent = enemySpawnEvent;
            deathEvent = enemyDeathEvent;
            WaypointsFile = EnemyWayptsFile;
            negateX = enemyNegateX;
            negateY = enemyNegateY;
            negateZ = enemyNegateZ;
        }
    }

    public class EnemyList
    {
        public List<Enemy> enemies = new List<Enemy>();


        // load from definition
        public bool Save(string filename)
        {
            Stream stream;
            try
            {
                stream = File.Create(filename);
            }
            catch (System.UnauthorizedAccessException ex)
            {
                // need to save this to the harddrive instead - 360 cant save to DVD disc.
                ex.ToString();
                // show the storage device selector                            
                IAsyncResult result = Microsoft.Xna.Framework.GamerServices.Guide.BeginShowStorageDeviceSelector(
                    null, null);
                // Busy-waits on the selector, blocking this thread until the user chooses a
                // device.
                do { }
                while (!result.IsCompleted);
                Microsoft.Xna.Framework.Storage.StorageDevice device =
                    Microsoft.Xna.Framework.GamerServices.Guide.EndShowStorageDeviceSelector(result);
                if (device == null) return false;
                StorageContainer container = device.OpenContainer("BadAtomXNA");

                // The save name is replaced with a fixed file inside the container, whatever
                // filename was passed in.
                filename = Path.Combine(container.Path, "EnemySettings.xml");

                Stream streamHD = File.Create(filename);
                if (streamHD == null)
                {
                    container.Dispose();
                    return false;
                }
                XmlSerializer enemySerializer = new XmlSerializer(typeof(EnemyList));
                enemySerializer.Serialize(streamHD, this);
                enemySerializer = null;
                streamHD.Close();
                streamHD = null;
                // The container is disposed after the file is closed so the write is committed to
                // the device.
                container.Dispose();

                return true;
            }
            if (stream == null) return false;
            XmlSerializer serializer = new XmlSerializer(typeof(EnemyList));
            serializer.Serialize(stream, this);
            serializer = null;
            stream.Close();
            stream = null;

            return true;
        }

        // load of definition
        public static EnemyList Load(string filename)
        {
            Stream stream;
            try
            {
                stream = File.OpenRead(filename);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                Console.WriteLine("EnemyList load error:" + ex.Message);
                stream = null;
            }
            // A missing file yields null; other IO or XML errors propagate.
            if (stream == null) return null;
            XmlSerializer serializer = new XmlSerializer(typeof(EnemyList));
            EnemyList enemyList;
            try { enemyList = (EnemyList)serializer.Deserialize(stream); }
            finally { stream.Close(); }
            serializer = null;
            stream = null;
            return enemyList;
        }

    }
}
