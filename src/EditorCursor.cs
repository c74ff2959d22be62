#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace BadAtomXNA
{
    /// <summary>
    /// Editor cursor that sits on the line from the world origin toward the asteroid. It collects
    /// waypoints from the keyboard or a gamepad, draws them, and saves them to numbered files.
    /// </summary>
    public class EditorCursor
    {
        #region Fields

        // Reference back to the game
        GameManager gameManager;

        // Batch for debugging visuals
        PrimitiveBatch EditorBatch;

        // Display text
        float messageTime         = 3.0f;
        /// <summary>
        /// An empty string means no status message is shown.
        /// </summary>
        string Message;


        // Player's control scheme
        InputManager CursorControl;

        // Model to use for the cursor
        Model CursorModel;

        // Waypoint List
        WaypointList Waypoints;

        // List Number
        int  ListNumber    = 0;

        // The position of the start of the list
        Vector3 WaypointsStart;

        // For the random start
        Random cursorSpin;

        // My world
        Matrix World;

        // How far away is the cursor from the center of the sphere
        float DistanceFromCenter;
        
        // Here's the real position we're going to be using
        Vector3 _Position;
        /// <summary>
        /// Read-only to callers and recomputed on every Update.
        /// </summary>
        public Vector3 Position
        {
            get { return _Position; }
        }

        static string NeedHelp = "For Help with keys press F1";
        static string HelpString = "NUM 8/5/UP/DWN - Moves cursor, NUM(+/-) or Insert/Delete - add/remove point, CTRL + S - save file";

        /// <summary>
        /// Swapped between NeedHelp and HelpString every frame, so the help text stays up only
        /// while F1 is held.
        /// </summary>
        string DisplayString = NeedHelp;

        #endregion

        #region Properties

        // The orientation of the cursor
        public Vector3 Direction, Up, Right;

        #endregion

        #region Initialization
        /// <summary>
        /// The orientation and distance set here are only starting values. Update replaces the
        /// orientation from the asteroid's world matrix every frame.
        /// </summary>
        public EditorCursor(GameManager gameManager, Model CursorModel)
        {
            // Create a new random variable.
            cursorSpin = new Random();
            this.gameManager = gameManager;
            this.CursorModel = CursorModel;

            CursorControl = InputManager.GetInstance();
            Waypoints = new WaypointList();
            
            Message = "";


            Up = Vector3.Up;
            Right = Vector3.Right;
            Direction = Vector3.Forward;
            DistanceFromCenter = 50;
        }

        #endregion

        #region Updates

        public void Update(float elapsed, Matrix world)
        {
         
            // Controls run before the position is recomputed, so a point added this frame takes
            // its position from the previous Update.
            HandleControls();

            // Take the orientation from the sphere/asteroid
            Direction = world.Forward;
            Right = world.Right;
            Up = world.Up;
            _Position = world.Translation;     // this is the world position of the sphere/asteroid

            // Normalizing keeps only the direction from the world origin to the asteroid, so the
            // cursor sits DistanceFromCenter units from the origin. A translation of (0, 0, 200)
            // with a distance of 50 gives (0, 0, 50). A translation of zero makes the components
            // NaN.
            _Position.Normalize();
            _Position *= DistanceFromCenter;
             
            UpdateCursorWorld();

            UpdateMessage(elapsed);

        }

        private void UpdateMessage(float elapsed)
        {
            // The clamp makes the countdown land exactly on zero, so the equality test below is
            // reliable. It also caps the timer at 5 seconds.
            messageTime = MathHelper.Clamp(messageTime - elapsed, 0, 5);

            if (messageTime == 0)
            {
                Message = "";
            }
        }

        /// <summary>
        /// The parameter shadows the field, which is why the this qualifier is needed.
        /// </summary>
        private void SetMessage(float messageTime, string message)
        {
            this.messageTime = messageTime;

            Message = message;

        }

        /// <summary>
        /// Movement keys act on every frame they are held, one unit per frame. The other actions
        /// compare against LastState, so a held key fires only once. DistanceFromCenter has no
        /// bound; once it goes below zero, the cursor moves to the far side of the origin.
        /// </summary>
        private void HandleControls()
        {
            CursorControl.BeginInputProcessing();

           

            // Show the help text
            if (CursorControl.CurrentState.keyState.IsKeyDown(Keys.F1))
            {
                DisplayString = HelpString;
            }
            else
            {
                DisplayString = NeedHelp;
            }


            // Move the cursor in and out on the radius
            if (CursorControl.CurrentState.keyState.IsKeyDown(Keys.NumPad8) ||
                CursorControl.CurrentState.keyState.IsKeyDown(Keys.Up))
            {
                DistanceFromCenter--;
            }

            if (CursorControl.CurrentState.keyState.IsKeyDown(Keys.NumPad5) ||
                CursorControl.CurrentState.keyState.IsKeyDown(Keys.Down))
            {
                DistanceFromCenter++;
            }


            // The first point added also fixes WaypointsStart, which is drawn as the start marker
            // and heads the line list.
            if ((CursorControl.CurrentState.keyState.IsKeyDown(Keys.Add) && CursorControl.LastState.keyState.IsKeyUp(Keys.Add))  ||
                (CursorControl.CurrentState.keyState.IsKeyDown(Keys.Insert) && CursorControl.LastState.keyState.IsKeyUp(Keys.Insert)))
            {
                // create a new waypoint
                Waypoint temp = new Waypoint("Waypoint", _Position);

                // add it to the list
                Waypoints.waypoints.Add(temp);

                // Special case - grab the start
                if (Waypoints.Waypoints.Count == 1)
                {
                    // just in case I move the cursor
                    WaypointsStart = new Vector3(_Position.X, _Position.Y, _Position.Z);
                }
            }

            if ((CursorControl.CurrentState.keyState.IsKeyDown(Keys.Subtract) && CursorControl.LastState.keyState.IsKeyUp(Keys.Subtract)) ||
                (CursorControl.CurrentState.keyState.IsKeyDown(Keys.Delete) && CursorControl.LastState.keyState.IsKeyUp(Keys.Delete)))
            {
                // remove the last waypoint
                if (Waypoints.Waypoints.Count > 1)
                {
                    // Removal stops at one point, so the first waypoint cannot be removed with
                    // this key.
                    Waypoints.Waypoints.RemoveAt(Waypoints.Waypoints.Count - 1);
                }
            }

            

            // Only the left Control key counts. The file is written under the current number and
            // the number then advances, so each save goes to a new file. After Waypoints0.xml is
            // saved, the counter is 1 and the message reads Waypoints0.
            if (CursorControl.CurrentState.keyState.IsKeyDown(Keys.LeftControl) && CursorControl.CurrentState.keyState.IsKeyDown(Keys.S) && 
                CursorControl.LastState.keyState.IsKeyUp(Keys.S))
            {
                Waypoints.Save("C:/Bad Atom XNA/Bad Atom XNA/Content/WaypointFiles/Waypoints" + ListNumber.ToString() + ".xml",
                               "C:/Bad Atom XNA/Bad Atom XNA/Content/WaypointFiles");
                ListNumber++;
                SetMessage(3.0f, "Flight Path Saved to: Waypoints" + (ListNumber - 1).ToString() + ".xml");
            }

            // Spawns a test Quark on the waypoint list as it stands now.
            if (CursorControl.CurrentState.keyState.IsKeyDown(Keys.P) && CursorControl.LastState.keyState.IsKeyUp(Keys.P))
            {
                gameManager.enemyManager.AddEnemy(new Quark(gameManager, 
                                                    gameManager.objectModels[1], 
                                                    Waypoints, new Enemy("tester", "testgroup", "pQuark", 200, 1.0f, 25.0f, 0, 0, "", 1.0f, 1.0f, 1.0f), true));
            }

            // GamePad Controls
            DistanceFromCenter -= 5*CursorControl.CurrentState.padState.ThumbSticks.Right.Y;
            // The right stick's Y axis moves the cursor inward by up to 5 units per frame, on top
            // of the keys. A and B below mirror Insert and Delete and fire only on the press.
            if (CursorControl.CurrentState.padState.Buttons.A == ButtonState.Pressed && CursorControl.LastState.padState.Buttons.A == ButtonState.Released)
            {
                // create a new waypoint
                Waypoint temp = new Waypoint("Waypoint", _Position);

                // add it to the list
                Waypoints.waypoints.Add(temp);

                // Special case - grab the start
                if (Waypoints.Waypoints.Count == 1)
                {
                    // just in case I move the cursor
                    WaypointsStart = new Vector3(_Position.X, _Position.Y, _Position.Z);
                }
            }

            if (CursorControl.CurrentState.padState.Buttons.B == ButtonState.Pressed)
            {
                if (CursorControl.LastState.padState.Buttons.B == ButtonState.Released)
                {
                    // remove the last waypoint
                    if (Waypoints.Waypoints.Count > 1)
                    {
                        Waypoints.Waypoints.RemoveAt(Waypoints.Waypoints.Count - 1);
                    }
                }
            }

            CursorControl.EndInputProcessing();

        }

        /// <summary>
        /// Starting from Identity leaves the fourth column at 0, 0, 0, 1. The setters below fill
        /// only the axis rows and the translation.
        /// </summary>
        private void UpdateCursorWorld()
        {
            World = Matrix.Identity;
            World.Up = Up;
            World.Right = Right;
            World.Forward = Direction;
            World.Translation = _Position;
        }
        #endregion

        #region Draws
        public void Draw(GraphicsDevice gd, RenderTechnique technique, 
                         Vector3 cameraPosition, 
                         Matrix viewProjection, LightList lights)
        {
            // Draw the Cursor Itself at the position
            gameManager.DrawModel(gd, gameManager.projectileModels[0], 
                                  technique, 
                                  cameraPosition, 
                                  World, viewProjection, lights);

            // This is the drawing for the waypoint environment
            if(EditorBatch == null)
            {
                    // Created on the first Draw because the GraphicsDevice only becomes available
                    // here.
                    EditorBatch = new PrimitiveBatch(gd);
            }

            // only do this if there are more than 0 waypoints
            if (Waypoints.Waypoints.Count > 0)
            {
                // draw the start cursor
                gameManager.DrawModel(gd, gameManager.projectileModels[0], 
                                      technique, 
                                      cameraPosition, 
                                      Matrix.CreateTranslation(WaypointsStart), viewProjection, lights);
            }

            // only do the rest of this if there are at least 2 waypoints
            if (Waypoints.Waypoints.Count > 1)
            {
                // draw the lines between if there is more than one
                EditorBatch.Begin(PrimitiveType.LineList, gameManager.Projection, gameManager.View);

                // draw a line from the start to the first point
                    EditorBatch.AddVertex(WaypointsStart, Color.White);

                // this will draw two points for every waypoint, one for the end and one for the start
                foreach (Waypoint point in Waypoints.waypoints)
                {
                    // Each waypoint is added twice so that it ends one segment and starts the
                    // next. With points A and B, the stream S, A, A, B, B pairs into S-A and A-B.
                    EditorBatch.AddVertex(point.point, Color.White);
                    EditorBatch.AddVertex(point.point, Color.White);
                }

                EditorBatch.End();
            }
        }

        public void DrawText(FontManager font)
        {
            Rectangle screenRectangle = font.ScreenRectangle;

             // Show positioning for debugging.
            font.DrawText(FontType.Pescadero_12, "Cursor X: " + Position.X.ToString("00.00") +
                                                    "\nCursor Y: " + Position.Y.ToString("00.00") +
                                                    "\nCursor Z: " + Position.Z.ToString("00.00"),
                                                    new Vector2(screenRectangle.Right - 250, screenRectangle.Bottom - 120), Color.LightGreen);
            
            // Shows the file the next save will write.
            font.DrawText(FontType.Pescadero_12, "Current File: C:/Bad Atom XNA/Bad Atom XNA/Content/WaypointFiles/Waypoints" + ListNumber.ToString() + ".xml\n" + DisplayString,
                          new Vector2(100, screenRectangle.Height - 200), Color.LightGreen);

            // Shifting left by ten pixels per character roughly centers the message. A
            // 20-character message starts 200 pixels left of center.
            font.DrawText(FontType.Pescadero_12, Message, new Vector2(screenRectangle.Width / 2 - Message.Length*10, screenRectangle.Height / 2 - 100), Color.LightGreen);

        }

        #endregion

    }
}
