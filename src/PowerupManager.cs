#region Using Statements
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace BadAtomXNA
{
    /// <summary>
    /// This class spawns, updates and cleans up powerups.
    /// </summary>
    public class PowerupManager
    {
        /// <summary>
        /// object creates the manager and references it.
        /// </summary>
        GameManager gameManager;

        /// <summary>
        /// bool is true if the Powerups have been loaded at least once already, false i.f.f. this the first Draw/Update loop.
        /// </summary>
        public bool powerupsLoaded;

        /// <summary>
        /// List of Powerups to be constructed by LoadPowerups()
        /// </summary>
        LinkedList<Powerup> Powerups;
        /// <summary>
        /// list of powerups to be cleaned up after GameManager.Update() finishes.
        /// </summary>
        List<LinkedListNode<Powerup>> deletePowerups;

        /// <summary>
        /// Creates the powerup lists and sets the gameManager.
        /// </summary>
        /// <param name="gameManager"></param>
        public PowerupManager(GameManager gameManager)
        {
            this.gameManager = gameManager;

            Powerups = new LinkedList<Powerup>();
            deletePowerups = new List<LinkedListNode<Powerup>>();
        }

        /// <summary>
        /// Adds this powerup to the powerup list.
        /// </summary>
        /// <param name="powerup">Powerup to add to list.</param>
        public void AddPowerup(Powerup powerup)
        {
            Powerups.AddLast(powerup);
        }

        /// <summary>
        /// Loads the powerups once after GameManagerTime passes PowerupSpawnTime, then removes
        /// those that have spawned and since died.
        /// </summary>
        public void Update (float elapsedTime)
        {
            // check for game time of initial powerup spawn
            if (gameManager.GameManagerTime > GameOptions.PowerupSpawnTime &&
                !powerupsLoaded)
            { LoadPowerups();
            // The flag stops LoadPowerups from running every frame once the spawn time has passed.
            // Only UnloadPowerups clears it.
            powerupsLoaded = true;
            }
            
            // The delete list is reused across frames, so it must be emptied before this frame's
            // dead nodes are collected.
            deletePowerups.Clear();
            for (LinkedListNode<Powerup> node = Powerups.First; node != null; node = node.Next)
            {
                node.Value.Update(elapsedTime);
                // Check for dead powerups:
                if (node.Value.HasSpawned && !node.Value.IsAlive)
                {
                    // add to delete list (can't modify the linked list down here).
                    deletePowerups.Add(node);
                }
            }

            // Delete powerups that have timed out and died
            foreach (LinkedListNode<Powerup> node in deletePowerups)
            {
                // Removal waits until the walk is done because removing a node during the walk
                // would break the node.Next step. Removing by node avoids searching the list.
                Powerups.Remove(node);
                node.Value.Dispose();
            }

        }

        /// <summary>
        /// Uses values from GameOptions to initialize the linked list of Powerup threats/triggers.
        /// </summary>
        public void LoadPowerups()
        {
            // make sure things are cleared out first, just in the case being.
            Powerups.Clear();
            // The two powerups sit at mirrored points through the origin: the negative one at the
            // player's start position, the positive one opposite it.
            AddPowerup(new Powerup(gameManager, GameOptions.InitPlayerPosition, PowerupType.Negative, 250));
            AddPowerup(new Powerup(gameManager, -GameOptions.InitPlayerPosition, PowerupType.Positive, 39000));
        }

        /// <summary>
        /// Resetting powerupsLoaded lets the next Update past the spawn time load a fresh pair.
        /// </summary>
        public void UnloadPowerups()
        {
            deletePowerups.Clear();
            powerupsLoaded = false;
            Powerups.Clear();
        }
    }
}
