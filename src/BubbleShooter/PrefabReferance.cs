using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// The piece prefabs, one per BallObjectType (the small spinners and the belts share one).
    /// </summary>
    public class PrefabReferance : MonoBehaviour
    {
        public static PrefabReferance instance;

        public GameObject NORMAL_BUBBLE, FIREBALL, BOMB, MULTI_COLOR_BOMB, ROCKETS, WOOD_BUBBLE, ICE_BUBBLE, CHANGE_COLOR,
            SPIKE, BOUNCER, CHAIN_LOCK, CLOUD, TOGGLE_FRONT, EARTH, DEATH, BALLOON, FOAM, SPIKE_TOGGLE, GLASS, STICK_BRICKS,
            WIND_FAN, WIND_FAN_WIND, GHOST_FRONT, CHAIN_REACTION, SPINNER_BIG_CENTER, SPINNER_BIG_EDGE, SPINNER_SMALL,
            CONVEYOR_BELT, SPACESHIP, BAT, ICE_MACHINE, ICE_FRONT, EARTH_BOMB, JELLY, RESCUE;

        void Awake()
        {
            instance = this;
        }
    }
}
