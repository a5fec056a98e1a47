// Stand-in for Microsoft.Xna.Framework.GamerServices, the marketplace and gamer services of XNA,
// which MonoGame does not have. It is a billing stand-in: the game is always unpaid (trial), and
// only a test's own call to SimulateTrialMode may change that.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool trial = true;

        /// <summary>
        /// True: nothing was bought.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return trial; }
        }

        /// <summary>
        /// For tests alone: pretends the purchase state is the one given.
        /// </summary>
        public static void SimulateTrialMode(bool isTrial)
        {
            trial = isTrial;
        }
    }

    /// <summary>
    /// Plain component: there are no gamer services to pump here.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
