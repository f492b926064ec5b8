using System.Collections.Generic;
using UnityEngine;

namespace com.torvinex.unityui
{
    /// <summary>
    /// Shows the registered transitions on the transition layer. A transition shown again while it is up takes one
    /// more lock; it fades out once it has faded in and every lock is released.
    /// </summary>
    public class SAUITransitionManager
    {
        private readonly Transform layer;
        private readonly Dictionary<string, SAUITransition> transitionTypes = new Dictionary<string, SAUITransition>();
        private readonly Dictionary<SAUITransition, SAUITransition> instances = new Dictionary<SAUITransition, SAUITransition>();
        private readonly List<SAUITransitionLock> locks = new List<SAUITransitionLock>();
        private SAUITransition defaultTransition;
        private SAUITransition current;

        public SAUITransitionManager(Transform layer)
        {
            this.layer = layer;
        }

        public SAUITranstionState State
        {
            get { return current != null ? current.State : SAUITranstionState.OUT; }
        }

        public void RegisterDefaultTransition(SAUITransition transition)
        {
            defaultTransition = transition;
        }

        public void RegisterTransitionType(SAUITransition transition, string type)
        {
            transitionTypes[type] = transition;
        }

        public SAUITransitionLock Show(string type)
        {
            SAUITransition transition;
            return Show(transitionTypes.TryGetValue(type, out transition) ? transition : null);
        }

        /// <summary>
        /// Shows the transition (the default one when null), or holds the one already up; null if there is none.
        /// </summary>
        public SAUITransitionLock Show(SAUITransition prefab)
        {
            if (State == SAUITranstionState.OUT)
            {
                if (prefab == null)
                {
                    prefab = defaultTransition;
                }
                if (prefab == null)
                {
                    return null;
                }
                SAUITransition instance;
                if (!instances.TryGetValue(prefab, out instance) || instance == null)
                {
                    instance = Object.Instantiate(prefab, layer, false);
                    instances[prefab] = instance;
                }
                current = instance;
                current.FadeIn();
            }
            else if (current.State == SAUITranstionState.FADING_OUT)
            {
                current.FadeIn();
            }

            var transitionLock = new SAUITransitionLock(this, current);
            locks.Add(transitionLock);
            return transitionLock;
        }

        internal void Release(SAUITransitionLock transitionLock)
        {
            locks.Remove(transitionLock);
        }

        /// <summary>
        /// Called each frame: fades the transition out once it is in and no lock holds it.
        /// </summary>
        public void Update()
        {
            if (current != null && current.State == SAUITranstionState.IN && locks.Count == 0)
            {
                current.FadeOut();
            }
        }
    }
}
