/*
 * Declares the handler signature for elevation events: a sender and plain EventArgs.
 */
using System;

namespace PresentationAid.Control
{
    public delegate void ElevationEventHandler(object sender, EventArgs e);
}
