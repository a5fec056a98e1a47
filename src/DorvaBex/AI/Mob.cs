/*
 * Gives each mob its own Entity in MyShip, created as the mob is constructed.
 */
using DorvaBex.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DorvaBex;

namespace DorvaBex.AI
{
    class Mob
    {
        public Entity MyShip = new Entity();
        public Mob()
        {

        }
    }
}
