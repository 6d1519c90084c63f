/*
 * Requires implementers to expose a CloseHandler event with the plain EventHandler signature.
 */
using System;

namespace PrideNo.Interface
{
    public interface IPageClose
    {
        event EventHandler CloseHandler;
    }
}
