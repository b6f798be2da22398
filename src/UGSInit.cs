/*
 * Raises UGSInitComplete with true exactly once, on the first Update; Start does nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class UGSInit : MonoBehaviour
{
    public event UnityAction<bool> UGSInitComplete;

    bool dispatched = false;
    public async void Start()
    {
    }

    void Update()
    {
        if (!dispatched)
        {
            dispatched = true;
            UGSInitComplete?.Invoke(true);
        }
    }

}
