/*
 * A world object built from a 2D grid of Block instances, with position, rotation, cargo, credits,
 * structure and fuel kept beside it. Width and height must be set through SetSize before Load,
 * which sizes the grid, the saved-position array, the rotation buffer and the seven-slot element
 * arrays from them. LoadBlock then fills the grid one cell per call; each block adds cargo room
 * and strength. Rotate turns every block's Pos about CenterPoint and RestoreOriginalGridPositions
 * puts back the positions saved at load. Draw hands each non-null block the entity's (or a combat)
 * origin and rotation.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/* Entity.Class
 * This is considered as a Base-New-In-World Object.
 * This can be defined further as a Ship, NPC, Asteroid, or any other 
 * object that will interact with the player.
 */

namespace DorvaBex.Objects
{
    public class Entity
    {
        #region Fields
        private int EnEndState;
        /// <summary>
        /// Set by Load to half the grid's pixel size at 16 pixels per cell, and used by
        /// RotatePoints as the pivot; a 4 by 2 grid gives (32, 16).
        /// </summary>
        private Vector2 EnCenterPoint;
        private Vector2 EnPos;
        private Vector2 EnSpawnPos;
        public Vector2 Velocity;

        // this is how the ship will look, block by block...
        private Block[,] EnGrid;
        private string EnFaction;
        private string EnName;
        private string EnConcatName;
        /// <summary>
        /// Snapshot of each block's Pos taken in LoadBlock, because Rotate overwrites Pos and
        /// RestoreOriginalGridPositions needs the unrotated layout.
        /// </summary>
        private Vector2[,] EnOriginalGridPositions;
        private int EnWidth;
        private int EnHeight;
        /// <summary>
        /// Radians, kept by Rotate in the range 0 to 2π and passed unchanged to every block's Draw.
        /// </summary>
        private float EnRotation;
        private int EnValue; // in cash.
        private int EnLaserWidth;
        /// <summary>
        /// Grows by 3 for each LoadBlock call and is compared with the sum of Elements to decide
        /// how much more cargo fits.
        /// </summary>
        private int EnCargoSpace;

        private string EnWayPointName;
        private Vector2 EnWayPoint;
        private bool EnGoingToWayPoint;

        private bool EnDisableRotationEffects;  // Objects that are static, like bases, should have this set to true.

        /// <summary>
        /// Cursor for the next LoadBlock cell: x advances first, then wraps to 0 while y steps down
        /// one row.
        /// </summary>
        private int Enloadedx, Enloadedy;

        // Trader properties
        public string StrStructPercent,
                      StrCredits;

        private int EnCredits;
        /// <summary>
        /// Seven counts indexed as GetElement numbers them; EnStrElements holds their text,
        /// refreshed only by UpdateElements.
        /// </summary>
        private int[] EnElements;
        private string[] EnStrElements;

        // Physics
        private float EnTopSpeed, 
                      EnAcceleration;

        // Health Points, Fuel Gauge, etc.
        private float EnStructure,
                      EnMaxStructure,
                      EnCurrentFuel,
                      EnMaxFuel;

        /// <summary>
        /// Scratch buffer of Width * Height positions, allocated in Load and reused by each Rotate
        /// call.
        /// </summary>
        private Vector2[] drawVectors;
        /// <summary>
        /// Last fuel text returned by GetFuel; it stays null until the first reading that is a
        /// multiple of 5.
        /// </summary>
        private string fuelStr;
        private float fuel = -1;
        #endregion

        #region Properties
        public int EndState
        {
            set { EnEndState = value; }
            get { return EnEndState; }
        }

        public Vector2 CenterPoint
        {
            set { EnCenterPoint = value; }
            get { return EnCenterPoint; }
        }

        public Vector2 Pos
        {
            set { EnPos = value; }
            get { return EnPos; }
        }

        public Vector2 SpawnPos
        {
            set { EnSpawnPos = value; }
            get { return EnSpawnPos; }
        }

        public Block[,] Grid
        {
            set { EnGrid = value; }
            get { return EnGrid; }
        }

        public string Faction
        {
            set { EnFaction = value; }
            get { return EnFaction; }
        }

        public string Name
        {
            set { EnName = value; }
            get { return EnName; }
        }

        public string ConcatName
        {
            set { EnConcatName = value; }
            get { return EnConcatName; }
        }

        public int Height
        {
            set { EnHeight = value; }
            get { return EnHeight; }
        }

        public int Width
        {
            set { EnWidth = value; }
            get { return EnWidth; }
        }

        public float Rotation
        {
            set { EnRotation = value; }
            get { return EnRotation; }
        }

        public int Value
        {
            set { EnValue = value; }
            get { return EnValue; }
        }

        public int LaserWidth
        {
            set { EnLaserWidth = value; }
            get { return EnLaserWidth; }
        }

        public int CargoSpace
        {
            set { EnCargoSpace = value; }
            get { return EnCargoSpace; }
        }

        public string WayPointName
        {
            set { EnWayPointName = value; }
            get { return EnWayPointName; }
        }

        public Vector2 WayPoint
        {
            set { EnWayPoint = value; }
            get { return EnWayPoint; }
        }

        public bool GoingToWayPoint
        {
            set { EnGoingToWayPoint = value; }
            get { return EnGoingToWayPoint; }
        }

        public bool DisableRotationEffects
        {
            set { EnDisableRotationEffects = value; }
            get { return EnDisableRotationEffects; }
        }

        public int Credits
        {
            set { EnCredits = value; }
            get { return EnCredits; }
        }

        public string[] StrElements
        {
            set { EnStrElements = value; }
            get { return EnStrElements; }
        }

        public int[] Elements
        {
            set { EnElements = value; }
            get { return EnElements; }
        }

        public float TopSpeed
        {
            set { EnTopSpeed = value; }
            get { return EnTopSpeed; }
        }

        public float Acceleration
        {
            set { EnAcceleration = value; }
            get { return EnAcceleration; }
        }

        public float Structure
        {
            set { EnStructure = value; }
            get { return EnStructure; }
        }

        public float MaxStructure
        {
            set { EnMaxStructure = value; }
            get { return EnMaxStructure; }
        }

        public float CurrentFuel
        {
            set { EnCurrentFuel = value; }
            get { return EnCurrentFuel; }
        }

        public float MaxFuel
        {
            set { EnMaxFuel = value; }
            get { return EnMaxFuel; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Resets top speed and laser width, creates empty element counts and their text, and
        /// allocates the grid arrays. Width and Height must already hold their final values; a
        /// later SetSize does not resize anything.
        /// </summary>
        public void Load()
        {
            EnTopSpeed = 10.0f;
            EnLaserWidth = 1;

            EnElements = new int[7];
            EnStrElements = new string[7];
            UpdateElements();

            // Every cell starts null. Draw skips nulls, but Rotate, RestoreOriginalGridPositions
            // and ReturnGunPositions read every cell, so all cells must be loaded first.
            EnGrid = new Block[EnWidth, Height];
            EnOriginalGridPositions = new Vector2[EnWidth, Height];

            // Integer division happens before conversion, so a 5 by 3 grid gives (40, 24).
            EnCenterPoint = new Vector2(EnWidth*16 / 2, Height*16 / 2);
            drawVectors = new Vector2[EnWidth * Height];
        }
        #region Inventory
        /// <summary>
        /// Maps an element name to its slot in Elements. Matching is exact and case-sensitive; any
        /// other name gives -1, which must be checked before indexing.
        /// </summary>
        public int GetElement(string name)
        {
            switch (name)
            {
                case "Carbon":
                    {
                        return 0;
                    }
                case "Iron":
                    {
                        return 1;
                    }
                case "Platinum":
                    {
                        return 2;
                    }
                case "Uranium":
                    { 
                        return 3;
                    }
                case "Reactium":
                    {
                        return 4;
                    }
                case "Synthium":
                    {
                        return 5;
                    }
                case "Kolium":
                    {
                        return 6;
                    }
                default:
                    {
                        return -1;
                    }
            }
        }

        #region Element Name
        /// <summary>
        /// Inverse of GetElement; any slot outside 0 to 6 gives an empty string.
        /// </summary>
        public string GetElementName(int i)
        {
            switch (i)
            { 
                case 0:
                    {
                        return "Carbon";
                    }
                case 1:
                    {
                        return "Iron";
                    }
                case 2:
                    {
                        return "Platinum";
                    }
                case 3:
                    {
                        return "Uranium";
                    }
                case 4:
                    {
                        return "Reactium";
                    }
                case 5:
                    {
                        return "Synthium";
                    }
                case 6:
                    {
                        return "Kolium";
                    }
                default:
                    {
                        return string.Empty;
                    }
            }

        }
        #endregion

        /// <summary>
        /// Rewrites every text slot from the counts, so it must be called after Elements changes
        /// for StrElements to match.
        /// </summary>
        public void UpdateElements()
        {
                for (int i = 0; i <= EnElements.Length - 1; i++)
                {
                    EnStrElements[i] = EnElements[i].ToString();
                }
        }
        #endregion

        /// <summary>
        /// Only records the size; call it before Load, because the arrays are allocated there.
        /// </summary>
        public void SetSize(int w, int h)
        {
            EnWidth = w;
            Height = h;
        }

        public void SetPos(Vector2 pos)
        {
            EnPos = pos;
        }

        #region Structure & Fuel

        /// <summary>
        /// Also fills the tank, so a later call discards the current fuel level.
        /// </summary>
        public void SetMaxFuel(float fuel)
        {
            EnMaxFuel = fuel;
            EnCurrentFuel = fuel;
        }

        /// <summary>
        /// Restores structure to the maximum but, unlike RepairMe, leaves StrStructPercent as it
        /// was.
        /// </summary>
        public void SetStructure()
        {
            EnStructure = EnMaxStructure;
        }

        /// <summary>
        /// Structure may drop below zero, and a negative dmg raises it. With a maximum of 100 and
        /// 80 left, a dmg of 30 leaves 50 and the text "Health: 50%".
        /// </summary>
        public void SetDamage(int dmg)
        {
            EnStructure -= dmg;
            StrStructPercent = "Health: " + GetStructurePercent() + "%";
        }

        public void RepairMe()
        {
            EnStructure = EnMaxStructure;
            StrStructPercent = "Health: " + GetStructurePercent() + "%";
        }

        /// <summary>
        /// The text is rebuilt only when the rounded percent is a multiple of 5, so the display
        /// moves in 5% steps: at 73% the previous text is returned, and at 70% it becomes "70%".
        /// </summary>
        public string GetFuel()
        {
            float f = GetFuelPercent();
            if (f % 5 == 0)
            {
                if (f == fuel)
                {
                    return fuelStr;
                }
                else
                {
                    fuelStr = GetFuelPercent() + "%";
                    return fuelStr;
                }
            }
            else
                return fuelStr;
        }

        /// <summary>
        /// Math.Round to zero digits rounds halves to even, so 62.5 becomes 62. A zero EnMaxFuel
        /// gives NaN or infinity rather than an exception.
        /// </summary>
        public float GetFuelPercent()
        {
            return (float)Math.Round((EnCurrentFuel / EnMaxFuel) * 100, 0);
        }

        public float GetStructurePercent()
        {
            return (float)Math.Round((EnStructure / EnMaxStructure) * 100, 0);
        }

        /// <summary>
        /// Null until SetDamage or RepairMe has run once.
        /// </summary>
        public string GetHealthString()
        {
            return StrStructPercent;
        }

        #endregion

        /// <summary>
        /// True only while the total held is strictly below capacity; with capacity 12 and 12 units
        /// held it returns false.
        /// </summary>
        public bool IsCargoSpaceAvailable()
        {
            int a = 0;
            for (int i = 0; i <= EnElements.Length - 1; i++)
                a += EnElements[i];

            if (a < EnCargoSpace)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Capacity minus the units held; the result is negative when the counts exceed capacity.
        /// </summary>
        public int AmtCargoSpaceAvailable()
        {
            int a = 0;
            int total = 0;

            for (int i = 0; i <= EnElements.Length - 1; i++)
                a += EnElements[i];

            total = EnCargoSpace - a;

            return total;
        }

        /// <summary>
        /// Each call removes 0.001 times acceleration, so at acceleration 1 it takes 1000 calls to
        /// burn one unit. Fuel has no lower bound here.
        /// </summary>
        public void DrainFuel()
        {
            EnCurrentFuel -= 0.001f * EnAcceleration;
        }

        /// <summary>
        /// Adds only while acceleration is below 1, but one step can overshoot: 0.95 plus 0.1 gives
        /// 1.05.
        /// </summary>
        public void Accelerate(float change)
        {
            if (EnAcceleration < 1)
                EnAcceleration += change;
        }
        /// <summary>
        /// Adds change as given, so a slowdown needs a negative change; it runs only while
        /// acceleration is above 0, and one step can take it below 0.
        /// </summary>
        public void Decelerate(float change)
        {
            if (EnAcceleration > 0)
                EnAcceleration += change;
        }

        /// <summary>
        /// Scans every cell in x-major order and returns the grid-local pixel offset (i * 16, j *
        /// 16) of each cell whose block is named "Gun"; a null cell throws.
        /// </summary>
        public Vector2[] ReturnGunPositions()
        {
            List<Vector2> gunPositions = new List<Vector2>();

            for (int i = 0; i <= EnGrid.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= EnGrid.GetUpperBound(1); j++)
                {
                    if (EnGrid[i, j].Name == "Gun")
                    {
                        gunPositions.Add(new Vector2(i * 16, j * 16));
                    }
                }
            }
            return gunPositions.ToArray();
        }
        #region Loading Methods
        /// <summary>
        /// Places b at the cursor, sets its Pos from the cursor times its graphic size, saves that
        /// Pos, adds 3 cargo and the block's strength, and refills structure to the new maximum. A
        /// 2 by 2 grid fills (0,0), (1,0), (0,1), (1,1). One more call after the grid is full wraps
        /// y to 0 and overwrites (0,0), while cargo and strength keep adding up.
        /// </summary>
        public void LoadBlock(Block b)
        {
            if (Enloadedy >= Height)
                Enloadedy = 0;

            b.Pos.X = Enloadedx * b.Graphic.Width;
            b.Pos.Y = Enloadedy * b.Graphic.Height;

            EnGrid[Enloadedx, Enloadedy] = b;

            // Use this to restore positions after rotating blocks.
            EnOriginalGridPositions[Enloadedx, Enloadedy] = EnGrid[Enloadedx, Enloadedy].Pos;
            EnCargoSpace += 3;
            EnMaxStructure += EnGrid[Enloadedx, Enloadedy].Strength;
            EnStructure = EnMaxStructure;


            if (Enloadedy < Height)
            {
                if (Enloadedx < EnWidth - 1)
                {
                    Enloadedx++;
                }
                else
                {
                    Enloadedx = 0;
                    Enloadedy++;
                }
            }
        }
        #endregion

        /// <summary>
        /// value is a signed delta; the text takes the form "150 cr.".
        /// </summary>
        public void ChangeCredits(int value)
        {
            EnCredits += value;
            StrCredits = EnCredits.ToString() + " cr.";
        }

        /// <summary>
        /// Puts back the positions saved by LoadBlock but leaves EnRotation as it is.
        /// </summary>
        public void RestoreOriginalGridPositions()
        {
            for (int xx = 0; xx <= EnWidth - 1; xx++)
            {
                for (int yy = 0; yy <= Height - 1; yy++)
                {
                    EnGrid[xx, yy].Pos = EnOriginalGridPositions[xx, yy];
                }
            }
        }

        /// <summary>
        /// The combatPos (-1, -1) is the marker for drawing at Pos; any other value is used as the
        /// origin instead. Every block gets the same origin and EnRotation.
        /// </summary>
        public void Draw(ref SpriteBatch sb, Vector2 combatPos)
        {
            for (int xx = 0; xx <= EnWidth-1; xx++)
            {
                for (int yy = 0; yy <= Height-1; yy++)
                {
                    if (EnGrid[xx, yy] != null)
                    {
                        if (combatPos == new Vector2(-1, -1))
                            EnGrid[xx, yy].Draw(ref sb, EnPos.X, EnPos.Y, EnRotation, 1.0f);
                        else
                            EnGrid[xx, yy].Draw(ref sb, combatPos.X, combatPos.Y, EnRotation, 1.0f);
                    }
                }
            }
        }
        #region Rotate
        /// <summary>
        /// Subtracts the pivot, rotates about Z, then adds the pivot back, for the first len
        /// entries only. With a pivot of (16,16) and π/2, the point (32,16) becomes (16,32).
        /// </summary>
        private void RotatePoints(float radians, ref Vector2[] Vectors, int len)
        {
            Matrix rotation = Matrix.CreateRotationZ(radians);

            for (int i = 0; i < len; i++)
            {
                // rotate the respective X and Y around the center point
                Vector2 newPosition = Vector2.Transform(Vectors[i] - CenterPoint, rotation);

                // now save these coordinates, 
                Vectors[i] = newPosition + CenterPoint;
            }
        }

        /// <summary>
        /// Adds the angle to EnRotation and also rotates each block's current Pos by the raw angle.
        /// Positions therefore turn step by step from where they are now, not from the saved
        /// originals.
        /// </summary>
        public void Rotate(float RotationAngle)
        {

            // Adding 2π to a negative angle gives the same direction after wrapping: 0.5 plus (2π
            // − 0.2) is about 6.58, which wraps to 0.3.
            if (RotationAngle < 0)
                EnRotation += MathHelper.TwoPi + RotationAngle;
            else
                EnRotation += RotationAngle;

            // reset the Angle when too high or too low
            if (EnRotation > MathHelper.TwoPi)
            {
                // One subtraction is enough only while the sum stays below 4π, which holds for
                // steps within one turn.
                EnRotation -= MathHelper.TwoPi;
            }
            if (EnRotation < 0)
            {
                EnRotation = MathHelper.TwoPi + EnRotation;
            }

      
            // Flattens the grid in x-major order; the write-back loop below uses the same order,
            // so index i refers to the same cell in both.
            int i = 0;
            for (int xx = 0; xx <= EnWidth - 1; xx++)
            {
                for (int yy = 0; yy <= Height - 1; yy++)
                {
                    drawVectors[i] = Vector2.Zero;
                    drawVectors[i].X = EnGrid[xx, yy].Pos.X;
                    drawVectors[i].Y = EnGrid[xx, yy].Pos.Y;
                    i++;
                }
            }

            RotatePoints(RotationAngle, ref drawVectors, i);
            i = 0;
            for (int xx = 0; xx <= EnWidth - 1; xx++)
            {
                for (int yy = 0; yy <= Height - 1; yy++)
                {
                    EnGrid[xx, yy].Pos = new Vector2(drawVectors[i].X, drawVectors[i].Y);
                    
                    i++;
                }
            }
        }
        #endregion

        #endregion
    }
}
