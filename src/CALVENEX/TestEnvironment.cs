/*
 * The component removes itself as soon as it is enabled. CheckInput polls once per frame and maps
 * the K, R and F keys to ClientManager's simulated disconnect, reconnect and failed-reconnect
 * calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NLExtensions;
using CALVENEX.Networking;
using UnityEngine.UI;

namespace CALVENEX
{
    public class TestEnvironment : MonoBehaviour
    {
        void OnEnable()
        {
            // Only the component is destroyed, so nothing starts CheckInput in a running scene.
            Destroy(this);
        }

        System.Collections.IEnumerator CheckInput()
        {
            while (true)
            {
                yield return null;
                if (Input.GetKeyUp(KeyCode.K))
                {
                    ClientManager.SimulateDisconnect();
                }
                if (Input.GetKeyUp(KeyCode.R))
                {
                    ClientManager.TestReconnect();
                }
                if (Input.GetKeyUp(KeyCode.F))
                {
                    ClientManager.TestFailReconnect();
                }
            }
        }
    }
}
