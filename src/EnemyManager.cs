using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BadAtomXNA
{
	/// <summary>
	/// Manages all the enemies. Loading files and such.
	/// </summary>
	public class EnemyManager
	{
		#region Fields
		GameManager gameManager;

		// Previous model based enemy loading involved many lists, but practically only one of these lists is needed.
		Enemy[] enemies;
		List<EnemyShip> UnspawnedEnemies;
		Queue<EnemyShip> EnemyQueue;
		List<EnemyShip> SpawnedEnemies;

		// A hash that stores the various waypoints files
		Hashtable WaypointFilesHash;

		EnemyShip NextSpawn;

		List<EnemyShip> deleteEnemies;
		#endregion

		#region Initialization
		public EnemyManager(GameManager gameManager)
		{
			this.gameManager = gameManager;
			UnspawnedEnemies = new List<EnemyShip>();
			EnemyQueue = new Queue<EnemyShip>();
			SpawnedEnemies = new List<EnemyShip>();
			WaypointFilesHash = new Hashtable(25);
			deleteEnemies = new List<EnemyShip>();
			NextSpawn = null;
		}
		#endregion

		#region Update
		public EnemyShip EnemyCollision(Vector3 position)
		{
			foreach (EnemyShip enemy in SpawnedEnemies)
			{
				// A result of zero from CollisionAtPosition counts as a hit; the first spawned
				// enemy still alive that hits is returned, so a destroyed one is not struck twice.
				if (enemy.IsAlive && enemy.CollisionAtPosition(position) == 0)
				{
					return enemy;
				}
			}
			return null;
		}
		public WaypointList LoadWaypointsList(String filename)
		{
			WaypointList waypoints = (WaypointList)WaypointFilesHash[filename];
			// Random needs no file, and the null result matches Reset's Random branch, which never
			// reads PathSettings.
			if (filename.CompareTo("Random") == 0)
			{
				return null;
			}
			else if (waypoints != null)
			{
				return waypoints;
			}
			else
			{
				waypoints = WaypointList.Load(filename);
				WaypointFilesHash.Add(filename, waypoints);
				return waypoints;
			}
		}
		// Add a new enemy to the unspawned enemy list.
		public void AddEnemy(EnemyShip enemy)
		{
			UnspawnedEnemies.Add(enemy);
		}
		#endregion

		#region Update
		// This Update cycle basically consists of checking each enemy's alive/dead statuses, and controlling waypoint specific accurate timing swaps.
		public void Update(float elapsedTime)
		{
			deleteEnemies.Clear();
			// Dead enemies are collected and removed afterwards, since removing from
			// SpawnedEnemies inside this foreach would throw.
			foreach (EnemyShip enemy in SpawnedEnemies)
			{
				enemy.Update(elapsedTime);
				if (enemy.HasSpawned && !enemy.IsAlive)
				{
					enemy.Cleanup();
					deleteEnemies.Add(enemy);
				}
			}
			// An enemy added after LoadEnemies (the editor's test quark) is handed on to spawn.
			if (NextSpawn == null && UnspawnedEnemies.Count > 0)
			{
				NextSpawn = UnspawnedEnemies[0];
				UnspawnedEnemies.RemoveAt(0);
			}
			// Only one spawn happens per frame. Enemies due before RestartTime stay as NextSpawn
			// and block the queue behind them.
			if (NextSpawn != null && NextSpawn.SpawnTime <= gameManager.GameManagerTime && NextSpawn.SpawnTime >= gameManager.RestartTime)
			{
				NextSpawn.SpawnEnemy();
				SpawnedEnemies.Add(NextSpawn);
				if (EnemyQueue.Count > 0)
				{
					NextSpawn = EnemyQueue.Dequeue();
				}
				else
				{
					NextSpawn = null;
				}
			}
			// Remove enemies if they died or whatever
			foreach (EnemyShip enemy in deleteEnemies)
			{
				SpawnedEnemies.Remove(enemy);
				enemy.Dispose();
			}
			deleteEnemies.Clear();
		}
		#endregion

		#region Draw
		public void DrawEnemies(GraphicsDevice gd, RenderTechnique technique, Vector3 CameraPosition, Matrix viewProjection, LightList lights)
		{
			foreach (EnemyShip enemy in SpawnedEnemies)
			{
					enemy.Draw(gd, technique, CameraPosition, viewProjection, lights);
			}
		}
		#endregion

		#region File Processing
		// Uses XmlReaders
		public void LoadEnemies(string Path)
		{
			// A missing file (Load's null) loads no enemies.
			enemies = (EnemyList.Load(Path) ?? new EnemyList()).enemies.ToArray();
			for (int x = 0; x < enemies.Length; x++)
			{
				switch(enemies[x].type) // Using a string switch here for different sorts of enemies
				{
					case "pQuark":
						AddEnemy(new Quark(gameManager, gameManager.objectModels[1], LoadWaypointsList(enemies[x].WaypointsFile), enemies[x], true));
						continue;
					case "nQuark":
						AddEnemy(new Quark(gameManager, gameManager.objectModels[1], LoadWaypointsList(enemies[x].WaypointsFile), enemies[x], false));
						continue;
					case "Scout":
						AddEnemy(new Scout(gameManager, gameManager.objectModels[2], LoadWaypointsList(enemies[x].WaypointsFile), enemies[x]));
						continue;
					case "Leaper":
						AddEnemy(new Leaper(gameManager, gameManager.objectModels[3], LoadWaypointsList(enemies[x].WaypointsFile), enemies[x]));
						continue;
					case "Tank":
						AddEnemy(new Tank(gameManager, gameManager.objectModels[4], LoadWaypointsList(enemies[x].WaypointsFile), enemies[x]));
						continue;
					default:
						continue;
				}
			}
			// Sorting by the ships' comparison is assumed to order them by spawn time, which the
			// single-head queue relies on.
			UnspawnedEnemies.Sort();
			foreach (EnemyShip enemy in UnspawnedEnemies)
			{
				// Enemies due before the current game time, for example when reloading past them,
				// are dropped.
				if (enemy.SpawnTime >= gameManager.GameManagerTime)
				{
					EnemyQueue.Enqueue(enemy);
				}
			}
			UnspawnedEnemies.Clear();
			NextSpawn = EnemyQueue.Count > 0 ? EnemyQueue.Dequeue() : null;
		}
		#endregion

		#region Helper Functions
		// A manual method of clearing out all the quarks.
		public void KillQuarks()
		{
			foreach (EnemyShip enemy in SpawnedEnemies)
			{
				if (enemy.HasSpawned && enemy.IsAlive && enemy.GetEnemyType() == EnemyType.Quark)
					gameManager.AddDamage2Enemy(enemy, 1.0f, Vector3.Zero);
			}
		}
		#endregion

		#region UnloadEnemies
		public void UnloadEnemies()
		{
			deleteEnemies.Clear();
			foreach (EnemyShip enemy in SpawnedEnemies)
			{
				deleteEnemies.Add(enemy);
			}
			// Remove enemies if they died or whatever	
			foreach (EnemyShip enemy in deleteEnemies)
			{
				// Bones are reset first because the model, and so its bone transforms, is shared
				// with other enemies of the same type.
				enemy.BoneResets();
				enemy.Dispose();
			}
			SpawnedEnemies.Clear();
			EnemyQueue.Clear();
			NextSpawn = null;
		}
		#endregion
	}
}
