/*
 * Base class for every tutorial step component. Each step runs as a coroutine and receives the
 * composite that is playing it, so it can read or clear that composite's wait flag.
 */
#region Usings

using System.Collections;
using UnityEngine;
#endregion


namespace Modules.Tutorial
{
    public abstract class BaseTutorialStep : MonoBehaviour
    {
        #region Methods
        public abstract IEnumerator PlayStep(CompositeTutorialStep cts);
        #endregion
    }
}
