/*
 * A MonoBehaviour whose Start and Update methods both have empty bodies.
 */
using Core.Enum;
using Modules.Save;
using UnityEngine;

public class DefaultSettingsSave : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
