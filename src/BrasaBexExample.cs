/*
 * Demo component that draws three stacked buttons. Init builds a debug config with two payload
 * providers and initializes GA. The other two buttons track a custom event and a revenue of 399.
 */
using UnityEngine;
using System.Collections.Generic;
using BrasaBex;

public class BrasaBexExample : MonoBehaviour {

    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {
	
    }

    void Destroy()
    {
    }

    public string GetPayloadValue()
    {
        // The same constant is used for both payload keys.
        return "6";
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(getLeftMargin(), getTopMargin(2), getWidth(), getHeight()), "Init"))
        {
            // GetPayloadValue is passed as a delegate, so it is called again for every event
            // created.
            GAConfig config = new GAConfig()
                                .SetApplicationId("applicationIdentifier")
                                .SetApplicationVersion("29")
                                .SetMode(Mode.DEBUG)
                                .SetUserId("userId")
                                .SetIDFA("IDFA")
                                .AddToPayload("currentLevel", GetPayloadValue)
                                .AddToPayload("balance", GetPayloadValue);
            // Pressing Init again only logs the already-initialized warning.
            GA.Init(config);
        }
        if (GUI.Button(new Rect(getLeftMargin(), getTopMargin(3), getWidth(), getHeight()), "Track Event"))
        {
            GA.TrackEvent("event", new Dictionary<string, string>
            {
                {"extradata", "asjdkl"}
            });
        }
        if (GUI.Button(new Rect(getLeftMargin(), getTopMargin(4), getWidth(), getHeight()), "Track Revenue"))
        {
            GA.TrackRevenue(399);
        }
    }
    int getWidth()
    {
        return (int)(Screen.width * 0.9f);
    }
    int getHeight()
    {
        return (int)(Screen.height * 0.18f);
    }
    int getTopMargin(int index)
    {
        // Each row takes 0.2 of the screen height plus a 0.01 offset. For a height of 1000, index
        // 2 starts at 410 and ends at 590, and the next button starts at 610, leaving a 20 px gap.
        return (int)((Screen.height * 0.2f) * index + Screen.height * 0.01f);
    }
    int getLeftMargin()
    {
        // A 5% left margin with 90% width centers the buttons horizontally.
        return (int)(Screen.width * 0.05f);
    }

}
