using Core.Enum;
using Core.Manager;
using Data.Localization;
using Modules.Save;
using UnityEngine;

/// <summary>
/// Both of its Unity callbacks are empty.
/// </summary>
public class DefaultSettingsSave : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
