// Stand-in for Farseer Physics' Contact, written from the game's callers in src/, which only
// receive it in collision handlers.

namespace Farseer.Dynamics.Contacts
{
    /// <summary>
    /// A touching pair of fixtures, handed to collision handlers.
    /// </summary>
    public class Contact
    {
    }
}
