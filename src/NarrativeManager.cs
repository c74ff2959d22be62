using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BadAtomXNA
{
	/// <summary>
	/// This class handles the initialization, updating, and drawing of Game Narratives(the text
	/// near the bottom of the screen when you start a level).
	/// </summary>
	public class NarrativeManager
	{
		#region Fields
		GameManager gameManager;

		string Subtitle;
		string Subtitle2;
		string Subtitle3;
		string Message;
		bool narrativeEnded;
		bool loaded;

		NarrativeList NarrationList;
		Queue<Narrative> NarrativeQueue;
		Narrative NextNarrative;
		Hashtable NarrativeHash;
		float messageTime;
		float subtitleTime;
		public float narrativeTime;

		FontType fontType;

		#endregion

		#region Initialization
		public NarrativeManager(GameManager gameManager)
		{
			this.gameManager = gameManager;
			Subtitle = "";
			Subtitle2 = "";
			Subtitle3 = "";
			Message="";
			NarrationList = new NarrativeList();
			NarrativeHash = new Hashtable(100);
			NarrativeQueue = new Queue<Narrative>();

			// Font size goes by vertical resolution. Smaller fonts go with smaller screens: above
			// 1050, above 600, above 480, then anything lower.
			if (gameManager.VRES > 1050)
			{
				fontType = FontType.Pescadero_16;
			}
			else if (gameManager.VRES > 600)
			{
				fontType = FontType.Pescadero_12;
			}
			else if (gameManager.VRES > 480)
			{
				fontType = FontType.Pescadero_8;
			}
			else
			{
				fontType = FontType.Pescadero_7;
			}
		}
		#endregion

		#region Update
		public void Update(float elapsed)
		{
			// Text on the screen can be temporary if need be.
			subtitleTime = MathHelper.Clamp(subtitleTime - elapsed, 0, 100);
			messageTime = MathHelper.Clamp(messageTime - elapsed, 0, 100);

			if (gameManager.GameTimerIsRunning)
			{
				narrativeTime += elapsed;	// This is a timer that "swaps" with the gameTime.
			}

			// If the next narrative event time has passed, then activate that event and pop off the queue.
			if (NextNarrative.eventTime < gameManager.GameManagerTime && !narrativeEnded)
			{
				NarrativeEvent(NextNarrative.ID);
				if (NarrativeQueue.Count > 0)
				{
					NextNarrative = NarrativeQueue.Dequeue();
				}
				else
				{
					narrativeEnded = true;
				}
			}

			if(subtitleTime == 0.0f)
			{
				Subtitle = "";
                Subtitle2 = "";
                Subtitle3 = "";
			}
			if (messageTime == 0.0f)
			{
				Message = "";
			}
		}
		public void SetSubtitle(float subtitleTime, string message, string message2, string message3)
		{
			this.subtitleTime = subtitleTime;
			Subtitle = message;
            Subtitle2 = message2;
            Subtitle3 = message3;
		}
		public void SetMessage(float messageTime, string message)
		{
			this.messageTime = messageTime;
			Message = message;
		}
		#endregion

		#region Narrative Events
		// NarrationLists are wonderful because they're XML data. Thus they are loaded with an XmlReader.
		public void LoadNarrative(string Path)
		{
			if (!loaded)
			{
				NarrationList = NarrativeList.Load(Path) ?? new NarrativeList();
				// Sorting puts the queue in event-time order; Update only looks at the head of the
				// queue.
				NarrationList.narratives.Sort();
				foreach (Narrative narrativeContainment in NarrationList.narratives)
				{
					// IDs 1000 and 666 are never hashed, so looking them up in NarrativeEvent
					// gives null, and the NullReferenceException catch skips their text. The
					// checkpoint and game-over branches then run after the catch.
					if (narrativeContainment.ID != 1000 && narrativeContainment.ID != 666)	// Some narratives will save the game or end the game. These ID's used for that.
					{
						NarrativeHash.Add(narrativeContainment.ID, narrativeContainment);
					}
					// Narratives with an event time of zero or less are only reachable by ID and
					// are never scheduled.
					if(narrativeContainment.eventTime > 0.0f)
					{
						NarrativeQueue.Enqueue(narrativeContainment);
					}
				}
				if (NarrativeQueue.Count > 0)
				{
					NextNarrative = NarrativeQueue.Dequeue();
					narrativeEnded = false;
				}
				loaded = true;
			}
			else // Since the narrationList has already been loaded, we have to queue the hash.
			{
				// On a reload, such as after a checkpoint, only events at or after the current
				// game time are queued again.
				NarrativeQueue.Clear();
				foreach (Narrative narrativeContainment in NarrationList.narratives)
				{
					if (narrativeContainment.eventTime >= gameManager.GameManagerTime)
					{
						NarrativeQueue.Enqueue(narrativeContainment);
					}
				}
                if (NarrativeQueue.Count > 0)
                {
                    NextNarrative = NarrativeQueue.Dequeue();
                    narrativeEnded = false;
                }
			}
		}
		public void NarrativeEvent(Int32 eventID)         // Function to retrieve the various narrative events from the NarrationList
		{
			try
			{
				Narrative narrativeContainment = (Narrative)NarrativeHash[eventID];
				// Shown when at least one line has text.
				if (!String.IsNullOrEmpty(narrativeContainment.quote) || !String.IsNullOrEmpty(narrativeContainment.quote2) || !String.IsNullOrEmpty(narrativeContainment.quote3))
				{
					SetSubtitle(narrativeContainment.duration, narrativeContainment.quote, narrativeContainment.quote2, narrativeContainment.quote3);
				}
				if (narrativeContainment.cuename != "")
				{
					gameManager.StopNarrative();
					gameManager.PlayNarrative(narrativeContainment.cuename);
				}
				if (narrativeContainment.startTimer == 1)
				{
					gameManager.GameTimerIsRunning = true;
				}
				if (narrativeContainment.stopTimer == 1)
				{
					gameManager.GameTimerIsRunning = false;
				}
			}
			catch (NullReferenceException ex) { ex.ToString(); }
			if (eventID == 666)
			{
				gameManager.gameplayScreen.gameOver = true;
			}
			if (eventID == 1000)
			{
				gameManager.SaveCheckpoint();
			}
		}
		#endregion

		#region Draw
		public void Draw(FontManager fontManager)
		{
			if (fontType == FontType.Pescadero_7)
				fontManager.SetFontSpacing(fontType, 0);
			fontManager.DrawTextHorzCenter(fontType, Subtitle, fontManager.ScreenRectangle.Height * 0.785f, Color.LightGreen);
            fontManager.DrawTextHorzCenter(fontType, Subtitle2, fontManager.ScreenRectangle.Height * 0.830f, Color.LightGreen);
            fontManager.DrawTextHorzCenter(fontType, Subtitle3, fontManager.ScreenRectangle.Height * 0.870f, Color.LightGreen);
            fontManager.DrawText(fontType, Message, new Vector2(fontManager.ScreenRectangle.Width * 0.1f, fontManager.ScreenRectangle.Height * 0.2f), Color.LightGreen);
		}
		#endregion
	}
}
