/*
 * Singleton panel that reports a lost connection 30 seconds after SetInvokeConnection, unless
 * CancelInvokeConnection runs first. A call made while a timeout is already pending does not
 * restart the timer; it only replaces the recorded MonoBehaviour. On timeout the panel opens and
 * all coroutines on that MonoBehaviour are stopped. ClickOkay loads the Title scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Footpath.Gameplay
{
    public class ConnectionFail : BasePanelUI
    {
        public static ConnectionFail Instance { get { return instance; } }
        private static ConnectionFail instance;
        MonoBehaviour monoUsing;

        readonly float secInvoke = 30;

        private void Awake()
        {
            Init();
            // The instance is assigned in Awake, so the most recently awakened panel becomes
            // Instance.
            instance = this;
        }

        public void ClickOkay()
        {
            SceneManager.LoadScene("Title");
        }

        public void SetInvokeConnection (MonoBehaviour monoBehaviour)
        {
            if(!IsInvoking("ConnectionTimeout"))
                Invoke("ConnectionTimeout", secInvoke);
            monoUsing = monoBehaviour;
        }

        public void ConnectionTimeout ()
        {
            SetPanelActive(true);
            monoUsing.StopAllCoroutines();
        }

        public void CancelInvokeConnection ()
        {
            CancelInvoke("ConnectionTimeout");
        }
    }
}
