namespace Onyx
{
    /// <summary>
    /// A component of which the scene holds one: Instance is the live one from its awake to its destroy.
    /// </summary>
    public class SingletonBehavior<T> : OnyxBehavior where T : SingletonBehavior<T>
    {
        public static T Instance { get; private set; }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            Instance = (T)this;
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
