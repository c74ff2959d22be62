/*
 * Wraps XACT audio as a game component. Initialize loads the engine, wave bank and sound bank from
 * fixed content paths and looks up the "Music" category, so every other method needs it to have
 * run first. One music cue and one narrative cue are each kept in a field, while positional sounds
 * go through Play3DCue into an active list. Each Update re-applies emitter positions to live 3D
 * cues, returns stopped ones to a pool, and then ticks the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace BadAtomXNA
{
	/// <summary>
	/// A component that handles the audio of the game. It can play, pause etc. cues and load .xwb, .xgs, and .xsb files.
	/// </summary>
	public class AudioManager : GameComponent
	{
		#region Fields
		/// <summary>
		/// Pairs a cue with the object it follows; wrappers are reused through cuePool, and only
		/// the Cue inside is replaced.
		/// </summary>
		class Cue3D
		{
			public Cue Cue;
			public IAudioEmitter Emitter;
		}
		public AudioListener Listener
		{
			get { return listener; }
		}

		private AudioListener listener = new AudioListener();
		/// <summary>
		/// One shared emitter is refilled from each cue's IAudioEmitter right before Apply3D, so
		/// none is allocated per cue.
		/// </summary>
		private AudioEmitter emitter = new AudioEmitter();
		private List<Cue3D> activeCues = new List<Cue3D>();
		private Stack<Cue3D> cuePool = new Stack<Cue3D>();
		
		AudioEngine audioEngine;
		WaveBank waveBank;
		SoundBank soundBank;
		Cue musicCue;
		Cue narrativeCue;
		AudioCategory musicCategory;
		
		#endregion

		#region Initialization

		public AudioManager(Game game) : base(game)
		{
		}


		public override void Initialize()
		{
			audioEngine = new AudioEngine("Content/sounds/sounds.xgs");
			waveBank = new WaveBank(audioEngine, "Content/sounds/Wave Bank.xwb");
			soundBank = new SoundBank(audioEngine, "Content/sounds/Sound Bank.xsb");
			musicCategory = audioEngine.GetCategory("Music");
			base.Initialize();
		}


		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// The banks are disposed before the engine they were created on.
					soundBank.Dispose();
					waveBank.Dispose();
					audioEngine.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		#region Update
		public override void Update(GameTime gameTime)
		{
			int i = 0;
			// The index advances only when nothing is removed, because RemoveAt shifts the next
			// cue into slot i; with [stopped, playing], the first pass removes slot 0 and the
			// playing cue is then updated at slot 0.
			while (i < activeCues.Count)
			{
				Cue3D cue3D = activeCues[i];
				if (cue3D.Cue.IsStopped)
				{
					cue3D.Cue.Dispose();
					cuePool.Push(cue3D);
					activeCues.RemoveAt(i);
				}
				else
				{
					// update cue through engine
					Apply3D(cue3D);
					i++;
				}
			}
			// update the audio engine
			audioEngine.Update();

			base.Update(gameTime);
		}
		#endregion

		#region Music Control
		public void PlayMusic(string cueName)
		{
			// A new track starts only when there is no music cue or the current one is not
			// playing, so a call made while music plays keeps the old track even if cueName
			// differs.
			if (musicCue == null)
			{
				musicCue = soundBank.GetCue(cueName);
				musicCue.Play();
			}
			else if(!musicCue.IsPlaying)
			{
				musicCue = soundBank.GetCue(cueName);
				musicCue.Play();
			}
		}
		public void StopMusic()
		{
			if (musicCue != null && musicCue.IsPlaying)
			{
				musicCue.Stop(AudioStopOptions.AsAuthored);
			}
		}
		public void PauseMusic()
		{
			if (musicCue != null && musicCue.IsPlaying)
			{
				musicCue.Pause();
			}
		}
		public void ResumeMusic()
		{
			if (musicCue != null && musicCue.IsPlaying)
			{
				musicCue.Resume();
			}
		}
		public void PlayNarrative(string cueName)
		{
			// Null or empty names are ignored; the field is overwritten, so the narrative Stop,
			// Pause and Resume methods reach only the latest cue.
			if (cueName != null && cueName.CompareTo("") != 0)
			{
				narrativeCue = soundBank.GetCue(cueName);
				narrativeCue.Play();
			}
		}
		public void StopNarrative()
		{
			if (narrativeCue != null && narrativeCue.IsPlaying)
			{
				narrativeCue.Stop(AudioStopOptions.AsAuthored);
			}
		}
		public void PauseNarrative()
		{
			if (narrativeCue != null && narrativeCue.IsPlaying)
			{
				narrativeCue.Pause();
			}
		}
		public void ResumeNarrative()
		{
			if (narrativeCue != null && narrativeCue.IsPlaying)
			{
				narrativeCue.Resume();
			}
		}
		#endregion

		#region Sound Effects
		public void SetMusicVolume(float volume)
		{
			musicCategory.SetVolume(volume);
		}
		/// <summary>
		/// Settings are applied before Play so the cue starts at the emitter's position; Update
		/// later disposes the returned cue once it stops.
		/// </summary>
		public Cue Play3DCue(string cueName, IAudioEmitter emitter)
		{
			Cue3D cue3D;
			if (cuePool.Count > 0)
			{
				cue3D = cuePool.Pop();
			}
			else
			{
				cue3D = new Cue3D();
			}
			cue3D.Cue = soundBank.GetCue(cueName);
			cue3D.Emitter = emitter;
			Apply3D(cue3D);
			cue3D.Cue.Play();
			activeCues.Add(cue3D);
			return cue3D.Cue;
		}
		/// <summary>
		/// Stop reaches music but not narrative, while Pause and Resume reach narrative but not
		/// music.
		/// </summary>
		public void StopSounds()
		{
			StopMusic();
			foreach (Cue3D cue3D in activeCues)
			{
				if (cue3D != null && cue3D.Cue.IsPlaying)
				{
					cue3D.Cue.Stop(AudioStopOptions.AsAuthored);
				}
			}
		}
		public void PauseSounds()
		{
			PauseNarrative();
			foreach (Cue3D cue3D in activeCues)
			{
				if(cue3D != null && cue3D.Cue.IsPlaying)
				{
					cue3D.Cue.Pause();
				}
			}
		}
		public void ResumeSounds()
		{
			ResumeNarrative();
			foreach (Cue3D cue3D in activeCues)
			{
				if (cue3D != null && cue3D.Cue.IsPlaying)
				{
					cue3D.Cue.Resume();
				}
			}
		}

		public void PlayCue(string cueName)
		{
			if (cueName != null && cueName.CompareTo("") != 0)
			{
				// The cue is not tracked, so the Stop, Pause and Resume methods never reach it.
				soundBank.PlayCue(cueName);
			}
		}
		#endregion

		#region Apply3D
		void Apply3D(Cue3D cue3D)
		{
			emitter.Position = cue3D.Emitter.Position;
			emitter.Forward = cue3D.Emitter.Forward;
			emitter.Up = cue3D.Emitter.Up;
			emitter.Velocity = cue3D.Emitter.Velocity;
			cue3D.Cue.Apply3D(listener, emitter);
		}
		#endregion
	}
}
