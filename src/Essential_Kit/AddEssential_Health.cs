/*
 * Holds a health value and invokes ExecuteEvent whenever it is at or below
 * MinimumHealthToExecuteEvent, checked after each damage or refill call and, optionally, every
 * frame.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Essential_Kit
{
    [AddComponentMenu("Cymeza Drasalio/Essential Kit/Additional Scripts/Health")]
    public class AddEssential_Health : MonoBehaviour
    {
        [Space]
        public float Health = 100f;

        public bool CheckHealthEveryFrame = true;

        [Space]
        public float MinimumHealthToExecuteEvent;

        [Space]
        public UnityEvent ExecuteEvent;

        void Update()
        {
            // While health stays at or below the threshold, this fires the event again on every
            // frame.
            if (CheckHealthEveryFrame)
            {
                Internal_CheckHealth();
            }
        }

        private void Internal_CheckHealth()
        {
            if (Health <= MinimumHealthToExecuteEvent && ExecuteEvent != null)
            {
                ExecuteEvent.Invoke(); //Execute the event
            }
        }

        public void PUBLIC_TakeHealth(float value)
        {
            Health -= value;
            Internal_CheckHealth();
        }

        public void PUBLIC_RefillHealth(float refillvalue)
        {
            // Sets health outright rather than adding to it.
            Health = refillvalue;
            Internal_CheckHealth();
        }
    }
}
