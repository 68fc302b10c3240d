/*
 * Lets one yield wait for several coroutines: a CoroutineGroup is yielded as an enumerator, and
 * its MoveNext keeps the wait going while any added coroutine is unfinished. Each Add stores a
 * false flag and runs a wrapper through the runner that sets the flag once the coroutine ends.
 */
using System.Collections;
using UnityEngine;

// Custom CoroutineGroup to easily wait for multiple coroutines' end
class CoroutineGroup : IEnumerator
{
    readonly CoroutineRunner coroutineRunner;
    System.Collections.Generic.List<bool> completionFlag;

    public CoroutineGroup(CoroutineRunner coroutineRunner)
    {
        this.coroutineRunner = coroutineRunner;
        completionFlag = new System.Collections.Generic.List<bool>();
    }

    public void Add(Coroutine coroutine)
    {
        // The slot index is captured before adding, so each wrapper sets only its own flag.
        var index = completionFlag.Count;

        completionFlag.Add(false);
        coroutineRunner.Invoke(CoroutineInternal(coroutine, () =>
        {
            completionFlag[index] = true;
        }));
    }

    public void Add(IEnumerator enumerator)
    {
        Add(coroutineRunner.Invoke(enumerator));
    }

    IEnumerator CoroutineInternal(Coroutine coroutine, System.Action onComplete)
    {
        yield return coroutine;

        onComplete();
    }

    #region IEnumerator
    /// <summary>
    /// Returns false once every flag is set, or at once for an empty group; Current is null, so a
    /// waiting coroutine checks again each frame.
    /// </summary>
    public bool MoveNext()
    {
        foreach (var completed in completionFlag)
        {
            if (!completed)
            {
                return true;
            }
        }

        return false;
    }

    public void Reset() { }
    public object Current { get { return null; } }
    #endregion
}

/// <summary>
/// Helper component for coroutine execution
/// </summary>
public class CoroutineComponent : MonoBehaviour
{

}
