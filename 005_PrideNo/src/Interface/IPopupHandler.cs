/*
 * Exposes a settable PopupHandler callback; null means no callback is assigned.
 */
using System;

namespace PrideNo.Interface;

public interface IPopupHandler
{
    Action? PopupHandler { get; set; }
}
