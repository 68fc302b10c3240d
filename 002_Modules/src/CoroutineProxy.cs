/*
 * Delegate types shaped like starting and stopping a Unity coroutine, so those operations can be
 * passed around as values.
 */
using UnityEngine;
using System.Collections;

public delegate Coroutine CoroutineRunner(IEnumerator coroutine);
public delegate void CoroutineStopper(Coroutine coroutine);
