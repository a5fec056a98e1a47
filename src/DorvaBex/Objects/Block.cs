/*
 * Holds one block's texture, board position and item properties, and draws that texture centred on
 * its position shifted by a caller offset, with rotation and scale applied around the centre.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DorvaBex.Objects
{
    /// <summary>
    /// Primitive item data storage class
    /// </summary>
    public class Block
    {
        public Texture2D Graphic = null;
        public int Stackable;
        public Vector2 Pos;
        public string Name, Description;
        public string Slot;
        public float Strength;
        public float Weight;
        public float Frequency;

        public Block() { }

        public void SetStrength(float str)
        {
            Strength = str;
        }

        /// <summary>
        /// Basic block drawing routine
        /// </summary>
        public void Draw(ref SpriteBatch sb, float offsetX, float offsetY, float objRotation, float scale)
        {
            // The origin is half the texture size (integer division, so a 15-pixel width gives 7),
            // which makes Pos plus the offset the centre that rotation and scale pivot around.
            sb.Draw
            (Graphic,
                new Vector2(offsetX + Pos.X, offsetY + Pos.Y), null, Color.White, objRotation,
                new Vector2(Graphic.Width / 2, Graphic.Height / 2),
                scale, SpriteEffects.None, 0.0f
            );
        }

        private float GetDegreeToTarget(Vector2 ship1, Vector2 target)
        {
            // Atan2 of the offset to the target gives radians, which are converted to degrees and
            // shifted by 90, so a target straight above (dx 0, dy −1) gives −90 + 90 = 0.
            float angle = (float)System.Math.Atan2(target.Y - ship1.Y, target.X - ship1.X);
            float degree;

            // Convert radians to degrees
            degree = (angle * (180 / (float)System.Math.PI) +
                    90);

            return degree;
        }
    }
}
