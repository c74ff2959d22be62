/*
 * Plays a level's storyboard: a timed sequence of images, each with a line of narrative audio.
 * LoadStoryboard reads the slide list and textures once, BeginStoryboard shows slide 0, and then
 * Update and Draw run each frame. Update counts down the current slide's time and then loads the
 * next slide into whichever of two texture slots is not active. It also moves a shared fade value
 * so that one slot brightens while the other darkens. Pause and Resume gate Update through
 * isPlaying and also pause the narrative audio.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BadAtomXNA
{
    public class StoryboardManager
    {
        GameManager gameManager;
        StoryboardList StorySlides;
        Slide[] Slides;
        Texture2D[] SlidePics;
        /// <summary>
        /// Two slots allow a cross-fade: the new slide goes into one slot while the previous slide
        /// stays in the other.
        /// </summary>
        Texture2D CurrentSlideTexture, CurrentSlideTexture2;
        Rectangle CurrentSlideRect, CurrentSlideRect2;
        Rectangle ScreenRect;

        /// <summary>
        /// Starts at 0, which BeginStoryboard shows; Update pre-increments it before each later
        /// slide.
        /// </summary>
        int slideIndex;
        
        bool isPlaying, started, hasEnded;

        private float messageTime = 0.0f;       // Set to message time and ticks down.

        // Extra bells and whistles
        float fade;    // goes from 0 to 1 as the message fades in, then back to 0 as it fades out.
        /// <summary>
        /// True while slot one is fading in and slot two is fading out; Update flips it for each
        /// new slide.
        /// </summary>
        bool OneActive = true;
        Color FadeColor = Color.White, FadeColor2 = Color.White;

        public bool IsPlaying
        {
            get { return isPlaying; }
        }

        public bool Started
        {
            get { return started; }
        }

        public bool HasEnded
        {
            get { return hasEnded; }
        }

        public StoryboardManager(GameManager gameManager)
        {
            this.gameManager = gameManager;
            StorySlides = new StoryboardList();
            CurrentSlideRect.X = 0;
            CurrentSlideRect.Y = 0;
            CurrentSlideRect2.X = 0;
            CurrentSlideRect2.Y = 0;                        
        }

        public void LoadStoryboard(ContentManager content, Rectangle ScreenRectangle)
        {
            // The null check means the content is loaded only once per manager, so a later call
            // for another level does nothing.
            if (SlidePics == null)
            {

                // E.g. level 2 reads "Content/levels/level2/Storyboard.xml" and its images from
                // "Content/Storyboards/level2/".
                // A missing file (Load's null) is an empty storyboard, which ends at once.
                StorySlides = StoryboardList.Load("Content/levels/level" + gameManager.LevelNumber.ToString() + "/Storyboard.xml") ?? new StoryboardList();
                Slides = StorySlides.slides.ToArray();

                int numSlides = Slides.GetLength(0);
                int i;
                SlidePics = new Texture2D[numSlides];
                for (i = 0; i < numSlides; ++i)
                {
                    SlidePics[i] = content.Load<Texture2D>("Content/Storyboards/level" + gameManager.LevelNumber.ToString() + "/" + Slides[i].image);
                }

                ScreenRect = new Rectangle(0, 0, ScreenRectangle.Width, ScreenRectangle.Height);

                int Height;
                // Narrower screens are letterboxed to 16:9. For example, 1024x768 gives Height
                // 1024*9/16 = 576 and Y = (768-576)/2 = 96, while 1280x720 (ratio 1.78) uses the
                // full screen.
                if ((float)ScreenRect.Width / ScreenRect.Height < 1.5f)   // 4:3 aspect ratio
                {
                    Height = (ScreenRect.Width * 9) / 16;
                    ScreenRect.Y = (ScreenRect.Height - Height) / 2;
                    ScreenRect.Height = Height;
                }                  
            }         
        }

        /// <summary>
        /// Updates the visibile slide.
        /// </summary>
        public void Update(float elapsed)
        {
            if (isPlaying == true)
            {
                // After reaching zero, the timer stays at exactly 0.0f until SetSlide sets the
                // next slide's time.
                messageTime = MathHelper.Clamp(messageTime - elapsed, 0.0f, 1000);     // Countdown timer fo the current slide. 

                if (OneActive == true)
                {
                    // At 0.5 per unit of elapsed, a full fade from 0 to 1 takes an elapsed total
                    // of 2.
                    fade = MathHelper.Clamp(fade + elapsed * 0.5f, 0.0f, 1.0f);
                }
                else
                {
                    fade = MathHelper.Clamp(fade - elapsed * 0.5f, 0.0f, 1.0f);
                }

                // The two grey levels are complementary: fade 0.25 gives 63 for slot one and 191
                // for slot two.
                byte fadeValue = (byte)(fade * 255);
                byte fadeValue2 = (byte)((1 - fade) * 255);                
                FadeColor = new Color(fadeValue, fadeValue, fadeValue);
                FadeColor2 = new Color(fadeValue2, fadeValue2, fadeValue2);

                if (messageTime == 0.0f)               // A new slide...
                {
                    // For example, with three slides, slide 1 goes into slot two, slide 2 into
                    // slot one, and index 3 ends the storyboard.
                    if (++slideIndex < Slides.GetLength(0))
                    {
                        // The flip must happen before SetSlide, because SetSlide reads OneActive
                        // to choose which rectangle to size.
                        OneActive = !OneActive;
                        if (OneActive == true)
                        {
                            CurrentSlideTexture = SetSlide(slideIndex);
                        }
                        else
                        {
                            CurrentSlideTexture2 = SetSlide(slideIndex);
                        }

                    }
                    else
                    {
                        EndStoryboard();
                    }
                }
            }
        }

        public void BeginStoryboard()
        {
            isPlaying = true;
            started = true;
            // OneActive starts true and fade starts at 0, so slide 0 fades in. With no slides,
            // SetSlide returns null and leaves the timer at zero, so the next Update ends the
            // storyboard.
            CurrentSlideTexture = SetSlide(0);
        }

        public void EndStoryboard()
        {
            gameManager.audioManager.StopNarrative();
            hasEnded = true;           
        }
        public void Pause()
        {
            // The guards stop the narrative from being paused or resumed twice when these are
            // called repeatedly.
            if (isPlaying)
            {
                gameManager.audioManager.PauseNarrative();
                isPlaying = false;
            }
        }
       public void Resume()
        {
            if (!isPlaying)
            {
                gameManager.audioManager.ResumeNarrative();
                isPlaying = true;
            }
        }

        /// <summary>
        /// Sets the parameters for a slide to load.  
        /// </summary>
        /// <param name="index">Slide Number</param>
        private Texture2D SetSlide(int index)
        {
            // With an empty slide array, nothing is played and messageTime is left as it was.
            if (Slides.Length > 0)
            {
                messageTime = Slides[index].slideTime;               // Time to display the image                                        
                gameManager.audioManager.PlayNarrative(Slides[index].dialogID);           // Play the accompanying line of narrative.
                if (OneActive == true)
                {
                    // The source rectangle covers the whole texture, which Draw then scales into
                    // ScreenRect.
                    CurrentSlideRect.Width = SlidePics[index].Width;
                    CurrentSlideRect.Height = SlidePics[index].Height;
                }
                else
                {
                    CurrentSlideRect2.Width = SlidePics[index].Width;
                    CurrentSlideRect2.Height = SlidePics[index].Height;
                }
                return SlidePics[index];
            }
            return null;
        }

        /// <summary>
        /// Draws the slides
        /// </summary>
        public void Draw(FontManager fontManager)
        {            
            if (CurrentSlideTexture != null)
            {
                // Both slots are drawn every frame with slot two on top, each tinted by its grey
                // level from Update.
                fontManager.DrawTexture(CurrentSlideTexture, ScreenRect, CurrentSlideRect, FadeColor, SpriteBlendMode.AlphaBlend);
            }
            if (CurrentSlideTexture2 != null)
            {
                fontManager.DrawTexture(CurrentSlideTexture2, ScreenRect, CurrentSlideRect2, FadeColor2, SpriteBlendMode.AlphaBlend);
            }            
        }


        public void UnloadContent()
        {
            int i;
            // Only the array entries are cleared. SlidePics itself stays non-null, so
            // LoadStoryboard's guard still skips reloading, and this call needs LoadStoryboard to
            // have set Slides.
            int numSlides = Slides.GetLength(0);
            for (i = 0; i < numSlides; ++i)
            {
                SlidePics[i] = null;
            }            
        }
    }
}
