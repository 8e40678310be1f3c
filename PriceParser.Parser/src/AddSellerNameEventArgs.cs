/*
 * Event data that carries one read-only name string, set in its constructor.
 */
using System;

namespace PriceParser.Parser
{
    public class AddSellerNameEventArgs : EventArgs
    {
        public readonly string Name;
        public AddSellerNameEventArgs(string name) => Name = name;
    }
}
