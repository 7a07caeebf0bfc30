/*
 * Input binding that accepts only a KeyChordGesture, tying a command to a multi-key sequence.
 */
using System.Windows.Input;

namespace Telerik.BlackDragon.Client.UI
{
    public class KeyChordBinding : InputBinding
    {
        public KeyChordBinding(ICommand command, KeyChordGesture inputGesture)
            : base(command, inputGesture)
        {
        }
    }
}
