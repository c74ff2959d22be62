/*
 * Draws five player meters: positive and negative energy, positive and negative charge, and
 * stabilization. The constructor loads a frame texture and a fill texture for each meter. It then
 * builds two rectangles per meter: a screen destination scaled from a 1920x1080 layout to the
 * current resolution, and a source region in texture pixels. Each Draw passes these, with the
 * player's current values, to DrawBar, which draws the frame and then a fill cropped in proportion
 * to the value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BadAtomXNA
{
    public class HUD
    {
        GameManager gameManager;

        /// <summary>
        /// Screen-space destinations for each meter. The position comes from GameOptions fractions
        /// of the resolution, and the size comes from the 1920x1080 art sizes scaled by sfx and
        /// sfy.
        /// </summary>
        Rectangle dPosEngy;
        Rectangle dNegEngy;
        Rectangle dPosChg;
        Rectangle dNegChg;
        Rectangle dStability;

        /// <summary>
        /// Source regions in texture pixels, kept at native size because they index texels, not
        /// screen pixels.
        /// </summary>
        Rectangle sPosEngy;
        Rectangle sNegEngy;
        Rectangle sPosChg;
        Rectangle sNegChg;
        Rectangle sStability;

        int hres;
        int vres;

        /// <summary>
        /// Horizontal and vertical scale from the 1920x1080 reference layout; at 1280x720 both are
        /// 0.6667.
        /// </summary>
        float sfx = 1.0f;
        float sfy = 1.0f;

        Texture2D hudPositiveBar;
        Texture2D hudPositiveFill;
        Texture2D hudNegativeBar;
        Texture2D hudNegativeFill;
        Texture2D hudPosChargeBar;
        Texture2D hudPosChargeFill;
        Texture2D hudNegChargeBar;
        Texture2D hudNegChargeFill;
        Texture2D hudStableBar;
        Texture2D hudStableFill;

        public HUD(ContentManager content, GameManager gameManager)
        {
            this.gameManager = gameManager;
            sfx = gameManager.HRES / 1920.0f;
            sfy = gameManager.VRES / 1080.0f;

            hres = gameManager.HRES;
            vres = gameManager.VRES;

            hudPositiveFill = content.Load<Texture2D>("Content/HUD/hud_positiveFill");
            hudPositiveBar = content.Load<Texture2D>("Content/HUD/hud_positiveBar");
            hudNegativeFill = content.Load<Texture2D>("Content/HUD/hud_negativeFill");
            hudNegativeBar = content.Load<Texture2D>("Content/HUD/hud_negativeBar");

            hudPosChargeFill = content.Load<Texture2D>("Content/HUD/hud_posChargeFill"); 
            hudPosChargeBar = content.Load<Texture2D>("Content/HUD/hud_posChargeBar");
            hudNegChargeFill = content.Load<Texture2D>("Content/HUD/hud_negChargeFill");
            hudNegChargeBar = content.Load<Texture2D>("Content/HUD/hud_negChargeBar");
            
            hudStableFill = content.Load<Texture2D>("Content/HUD/hud_stableFill");
            hudStableBar = content.Load<Texture2D>("Content/HUD/hud_stableBar");

            // Bar origins are fractions of the screen size, so a posEnergyBarX of 0.05 on a
            // 1280-wide screen puts the bar at x 64.
            int posEngyDX = (int)(hres * GameOptions.posEnergyBarX);
            int posEngyDY = (int)(vres * GameOptions.posEnergyBarY);
            int negEngyDX = (int)(hres * GameOptions.negEnergyBarX);
            int negEngyDY = (int)(vres * GameOptions.negEnergyBarY);
            int posChargeDX = (int)(hres * GameOptions.posChargeBarX);
            int posChargeDY = (int)(vres * GameOptions.posChargeBarY);
            int negChargeDX = (int)(hres * GameOptions.negChargeBarX);
            int negChargeDY = (int)(vres * GameOptions.negChargeBarY);
             int stableDX = (int)(hres * GameOptions.stableBarX);
            int stableDY = (int)(vres * GameOptions.stableBarY);


            // Sizes are the art's pixel sizes times the scale, and the cast truncates: at sfx
            // 0.6667 the 286-pixel energy bar becomes (int)190.67 = 190 pixels wide.
            dPosEngy = new Rectangle(posEngyDX, posEngyDY, (int)(286 * sfx), (int)(26 * sfy));
            dNegEngy = new Rectangle(negEngyDX, negEngyDY, (int)(286 * sfx), (int)(26 * sfy));
            dPosChg = new Rectangle(posChargeDX, posChargeDY, (int)(114 * sfx), (int)(10 * sfy));
            dNegChg = new Rectangle(negChargeDX, negChargeDY, (int)(114 * sfx), (int)(10 * sfy));
             dStability = new Rectangle(stableDX, stableDY, (int)(286 * sfx), (int)(26 * sfy));


            sPosEngy = new Rectangle(0,0, 286, 26);
            sNegEngy = new Rectangle(0,0, 286, 26);
            sPosChg = new Rectangle(0,0, 114, 10);
            sNegChg = new Rectangle(0,0, 114, 10);
            sStability = new Rectangle(0,0, 286, 26);
        }

        /// <summary>
        /// The charge fills reuse the positive and negative energy colors, while stability has its
        /// own color. The order of the calls sets only the draw order.
        /// </summary>
        public void Draw(FontManager fontManager, Rectangle ScreenRect)
        {
            DrawBar(fontManager, dPosEngy, sPosEngy, hudPositiveBar, hudPositiveFill, GameOptions.posEnergyBarColor, gameManager.Player.PositiveEnergy);
            DrawBar(fontManager, dNegEngy, sNegEngy, hudNegativeBar, hudNegativeFill, GameOptions.negEnergyBarColor, gameManager.Player.NegativeEnergy);

            DrawBar(fontManager, dPosChg, sPosChg, hudPosChargeBar, hudPosChargeFill, GameOptions.posEnergyBarColor, gameManager.Player.PositiveCharge);
            DrawBar(fontManager, dNegChg, sNegChg, hudNegChargeBar, hudNegChargeFill, GameOptions.negEnergyBarColor, gameManager.Player.NegativeCharge);

            DrawBar(fontManager, dStability, sStability, hudStableBar, hudStableFill, GameOptions.stableBarColor, gameManager.Player.Stabilization);
        }
        /// <summary>
        /// fill is expected in 0..1. dRect and sRect arrive by value, so narrowing their Width does not
        /// change the stored rectangles.
        /// </summary>
        private void DrawBar(FontManager fontManager, Rectangle dRect, Rectangle sRect, Texture2D Bar, Texture2D Fill, Color BarColor, float fill)
        {
            //draw the border
            fontManager.DrawTexture(Bar, dRect, sRect, Color.White, SpriteBlendMode.AlphaBlend);
            
            //determine the bar fill size
            dRect.Width = (int)(Fill.Width * sfx * fill);
            // The source width takes the same fraction as the destination width, so the fill is
            // cropped rather than stretched. With a 286-wide fill, fill 0.5 and sfx 1, both widths
            // become 143. Fill 0 draws no fill.
            sRect.Width = (int)(Fill.Width * fill);

            //draw the fill
            fontManager.DrawTexture(Fill, dRect, sRect, BarColor, SpriteBlendMode.Additive);
        }

        /// <summary>
        /// Only drops the texture references and does not dispose the textures. Draw must not run
        /// after this, since it would receive null textures.
        /// </summary>
        public void UnloadFiles()
        {
            hudPositiveFill = null;
            hudPositiveBar = null;
            hudNegativeFill = null;
            hudNegativeBar = null;

            hudPosChargeFill = null;
            hudPosChargeBar = null;
            hudNegChargeFill = null;
            hudNegChargeBar = null;

            hudStableFill = null;
            hudStableBar = null;
        }
    }
}
