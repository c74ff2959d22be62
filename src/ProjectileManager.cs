/*
 * Keeps the live projectiles in a linked list and updates and draws each of them every frame.
 * Update removes any projectile whose own Update returns false. The removal happens after the
 * pass, so the list does not change while it is being walked.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using BoxCollider;


namespace BadAtomXNA
{
    public class ProjectileManager
    {
        private GameManager gameManager;

        public ProjectileManager(GameManager gameManager)
        {
            this.gameManager = gameManager;
            projectiles = new LinkedList<Projectile>();
            deleteProjectiles = new List<LinkedListNode<Projectile>>();
        }
    
        private LinkedList<Projectile> projectiles;
        /// <summary>
        /// Reused each frame. It holds the nodes marked for removal so that each can be unlinked
        /// directly, without a search.
        /// </summary>
        List<LinkedListNode<Projectile>> deleteProjectiles;

        public void Add(Projectile p)
        {
            projectiles.AddLast(p);
        }
        
        // Update all LinkedList Projectiles
        public void Update(float elapsedTime)
        {
            deleteProjectiles.Clear();

            // Walks the nodes through Next instead of using foreach, keeping node handles for
            // later removal.
            for (LinkedListNode<Projectile> node = projectiles.First; node != null; node = node.Next)
            {
                bool active = node.Value.Update(elapsedTime, gameManager);

                if (!active)
                {
                    deleteProjectiles.Add(node);
                }
            }

            // A projectile that went inactive this frame is gone before the next Draw.
            foreach (LinkedListNode<Projectile> node in deleteProjectiles)
            {
                projectiles.Remove(node);
            }
        }

        public void Draw(GraphicsDevice gd, RenderTechnique technique, Vector3 cameraPosition, Matrix viewProjection, LightList lights)
        {
            foreach (Projectile projectile in projectiles)
            {
                projectile.Draw(gameManager, gd, technique, cameraPosition, viewProjection, lights);
            }
        }
    }
}
