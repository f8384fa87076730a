/*
 * Shipping methods as one-bit flags that combine; for example, Sedex|PickUp is 5.
 */
using System;

namespace RalsaZo.Models.UpStore
{
    [Flags]
    public enum UpStoreShippingMethodsEnum : int
    {
        Sedex = 0b0001,
        PAC = 0b0010,
        PickUp = 0b0100,
        Carrier = 0b1000,
    }
}
