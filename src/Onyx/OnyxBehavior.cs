/*
 * Forwards the engine's private lifecycle messages to virtual hooks that subclasses override.
 * Awake runs four steps in a fixed order: defaults are initialised, components are cached,
 * preactivation runs, then OnyxAwake. An override of OnyxAwake can therefore rely on the earlier
 * three having run.
 */
using UnityEngine;

namespace Onyx
{
    /// <summary>
    /// Base component that turns the engine's messages into the Onyx lifecycle hooks.
    /// </summary>
    public class OnyxBehavior : MonoBehaviour
    {
        private void Awake()
        {
            InitializeDefaultValues();
            CacheComponents();
            Preactivate();
            OnyxAwake();
        }

        private void Start()
        {
            OnyxStart();
        }

        private void OnEnable()
        {
            OnyxEnable();
        }

        private void OnDisable()
        {
            OnyxDisable();
        }

        private void Update()
        {
            OnyxUpdate();
        }

        private void OnDestroy()
        {
            OnyxDestroy();
        }

        /// <summary>
        /// OnValidate is an editor message, raised when the script loads or a value changes in the
        /// inspector.
        /// </summary>
        private void OnValidate()
        {
            OnyxValidate();
        }

        protected virtual void InitializeDefaultValues()
        {
        }

        /// <summary>
        /// Unlike the other hooks this one is public, so code outside the subclass can call it as
        /// well.
        /// </summary>
        public virtual void CacheComponents()
        {
        }

        protected virtual void Preactivate()
        {
        }

        protected virtual void OnyxAwake()
        {
        }

        protected virtual void OnyxStart()
        {
        }

        protected virtual void OnyxEnable()
        {
        }

        protected virtual void OnyxDisable()
        {
        }

        protected virtual void OnyxUpdate()
        {
        }

        protected virtual void OnyxDestroy()
        {
        }

        protected virtual void OnyxValidate()
        {
        }
    }
}
