using Microsoft.Xna.Framework.Media;

namespace GameStateManagement
{
    /// <summary>
    /// End screen after retiring to a private moon: CheapRetireScreen's music and way back to the
    /// main menu, under its own title and a larger background.
    /// </summary>
    class ExpensiveRetireScreen : CheapRetireScreen
    {
        public ExpensiveRetireScreen(Song pausetheme, Song theme) : base(pausetheme, theme)
        {
            menuTitle = "You retired to a private moon!";
            planetNum = 2;
        }
    }
}
