/*
 * Base ad gate that always allows an ad and ignores the display notice; subclasses override both.
 */
using UnityEngine;

public class AdvertisingHandler : MonoBehaviour
{
    public virtual bool CanDisplayAd()
    {
        return true;
    }

    public virtual void AdDisplayed()
    {
    }
}
