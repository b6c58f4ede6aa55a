/*
 * Extension methods let any object subscribe to or unsubscribe from XMessage types on the shared
 * XMessenger.Default. The object itself is passed as the registrant that later identifies its
 * registrations.
 */
using System;

namespace Torrimex.Print.PrinterApi.Messenger;

public static class XMessengerRegisterExtension
{
    public static void Register<T> (this object registrant, Action<object> callback)
        where T : XMessage
    {
        XMessenger.Default.Register<T>(registrant, callback);
    }

    public static void Register<T> (this object registrant, Action callback)
        where T : XMessage
    {
        XMessenger.Default.Register<T>(registrant, callback);
    }

    public static void Unregister (this object registrant)
    {
        XMessenger.Default.Unregister(registrant);
    }
}
