/*
 * Dropdown for choosing the asset server environment. Init selects the option whose text equals
 * the given environment and shows its URL. OnEnvironmentSelected maps index 0, 1 or 2 to local,
 * "dev" or "qa" and reports the URL and environment through the stored callback. In both paths the
 * label shows only the URL when the environment is empty, and otherwise URL + "/" + environment.
 */
using System;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

using Assert = Torrotor.Framework.Diagnostics.Assert;

public class DevConsoleServerUrl : MonoBehaviour
{
    [SerializeField] private Dropdown dropDown;
    [SerializeField] private Text textUrl;

    private const string LocalServerUrl = "localhost:8000";
    private const string StudioServerUrl = "http://qa-assets.example/00000000-0000-0000-0000-000000000000";

    private Action<string, string> onValueChanged;

    public void Init(string environment, Action<string, string> onValueChanged)
    {
        this.onValueChanged = onValueChanged;

        string url = string.Empty;
        // A null environment is treated as empty and mapped to the local server. An unknown name
        // leaves url empty, so the label becomes "/" + name.
        environment = environment ?? string.Empty;
        switch (environment)
        {
            case "":
                url= LocalServerUrl;
                break;
            case "dev":
                url = StudioServerUrl;
                break;
            case "qa":
                url = StudioServerUrl;
                break;
            default:
                break;
        }

        // Matching is by exact option text. If no option text matches, the dropdown keeps its
        // current selection.
        for (int i = 0; i < dropDown.options.Count; i++)
        {
            Dropdown.OptionData option = dropDown.options[i];
            if (option.text == environment)
            {
                dropDown.value = i;
                break;
            }
        }

        if (string.IsNullOrEmpty(environment))
        {
            textUrl.text = url;
        }
        else
        {
            // Example: environment "qa" gives StudioServerUrl + "/qa".
            textUrl.text = url + "/" + environment;
        }
    }

    public void OnEnvironmentSelected(int index)
    {
        var url = string.Empty;
        var environment = string.Empty;
        // An index outside 0 to 2 reports an empty URL and an empty environment.
        switch (index)
        {
            case 0:
                url = LocalServerUrl;
                environment = string.Empty;
                break;
            case 1:
                url = StudioServerUrl;
                environment = "dev";
                break;
            case 2:
                url = StudioServerUrl;
                environment = "qa";
                break;
            default:
                break;
        }

        // Throws NullReferenceException if Init has not stored a callback yet.
        onValueChanged(url, environment);

        if (string.IsNullOrEmpty(environment))
        {
            textUrl.text = url;
        }
        else
        {
            textUrl.text = url + "/" + environment;
        }
    }
}
