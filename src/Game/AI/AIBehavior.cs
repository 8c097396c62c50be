/*
 * Holds what an AI controller is doing: the behavior stack keeps the behavior that is active, each
 * behavior keeps its current state, and the attack states carry the attack they perform. An
 * attack's free-action flag, hit time and recovery duration are plain settable values, and its two
 * getters return those values unchanged.
 */
namespace Game.AI
{
    public class AIBehaviorStack
    {
        // The active behavior, or null.
        public AIBehavior CurrentBehavior { get; set; }
    }

    public class AIBehavior
    {
        public AIState CurrentState { get; set; }
    }

    public class AIState
    {
    }

    public class AttackBaseState : AIState
    {
        public AttackBase Attack { get; set; }
    }

    public class CastIntroState : AttackBaseState
    {
    }

    public class GrappleIntroState : AttackBaseState
    {
    }
}

namespace Game
{
    public class AttackBase
    {
        public bool IsFreeAction { get; set; }
        public float AnimationHitTime { get; set; }
        public float RecoveryDuration { get; set; }

        public float GetAnimationHitTime()
        {
            return AnimationHitTime;
        }

        public float GetRecoveryDuration()
        {
            return RecoveryDuration;
        }
    }
}
