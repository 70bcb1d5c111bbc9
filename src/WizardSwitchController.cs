/*
 * Steps a UI wizard through a list of canvases, bringing the current one to the front and toggling
 * the navigation buttons, the filter settings panel on step 1 and the final preview on the last
 * step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WizardSwitchController : MonoBehaviour
{
    public GameObject FinalePreview;
    public GameObject FilterSettingsRect;
    public Button Next;
    public Button Previous;

    public List<GameObject> Canvases;

    private int _current;

    void Start()
    {
        _current = 0;
        Open(_current);
    }

    /// <summary>
    /// Button states follow _current rather than number. Every caller passes _current, and hiding
    /// Previous at 0 and Next at the end keeps the index in range.
    /// </summary>
    public void Open(int number)
    {
        Canvases[number].transform.SetAsLastSibling();

        if (_current == 0)
        {
            Previous.gameObject.SetActive(false);
        }
        else
        {
            Previous.gameObject.SetActive(true);
        }

        if (_current == 1)
        {
            FilterSettingsRect.SetActive(true);
        }
        else
        {
            FilterSettingsRect.SetActive(false);
        }

        if (_current == Canvases.Count - 1)
        {
            Next.gameObject.SetActive(false);
            FinalePreview.SetActive(true);
        }
        else
        {
            Next.gameObject.SetActive(true);
            FinalePreview.SetActive(false);
        }
    }

    public void NextEvent()
    {
        Open(_current += 1);
    }

    public void PreviousEvent()
    {
        Open(_current -= 1);
    }
}
