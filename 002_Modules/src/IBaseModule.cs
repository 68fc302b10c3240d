/*
 * Base module contract: Initialize returns a started Coroutine that callers can yield, and Dispose
 * comes from IDisposable.
 */
using System;
using UnityEngine;
using Core.Enum;

public interface IBaseModule : IDisposable
{
    Coroutine Initialize();
}
