/*
 * Defines a gesture made of several key steps pressed in sequence, such as Ctrl+K then Ctrl+C.
 * Each gesture's Matches fetches a coordinator attached to the target element, creating it on
 * first use, and all chord gestures on that element share it. The coordinator records the keys
 * pressed so far and tracks which gestures still fit them. When one gesture's last step is reached
 * it reports a match and resets. Gestures can be written as text through KeyChordGestureConverter
 * or as XAML children of Gestures.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace Telerik.BlackDragon.Client.UI
{
    [TypeConverter(typeof(KeyChordGestureConverter))]
    [ContentProperty("Gestures")]
    public class KeyChordGesture : InputGesture
    {
        /// <summary>
        /// Attached to the target element so key state persists across separate key events and is
        /// shared by every chord gesture matched against that element.
        /// </summary>
        public static readonly DependencyProperty CoordinatorProperty =
            DependencyProperty.RegisterAttached("Coordinator", typeof(KeyChordCoordinator),
            typeof(KeyChordGesture), new PropertyMetadata(null));

        private KeyChordGestureItemCollection gestures;
        public static KeyChordCoordinator GetOrCreateCoordinator(DependencyObject obj)
        {
            KeyChordCoordinator coordinator = GetCoordinator(obj);
            if (coordinator == null)
            {
                coordinator = new KeyChordCoordinator();
                SetCoordinator(obj, coordinator);
            }

            return coordinator;
        }

        public static KeyChordCoordinator GetCoordinator(DependencyObject obj)
        {
            return (KeyChordCoordinator)obj.GetValue(CoordinatorProperty);
        }

        public static void SetCoordinator(DependencyObject obj, KeyChordCoordinator value)
        {
            obj.SetValue(CoordinatorProperty, value);
        }

        private class ActualKeyEvent
        {
            public ActualKeyEvent(Key key, ModifierKeys modifiers)
            {
                this.Key = key;
                this.Modifiers = modifiers;
            }

            public Key Key { get; private set; }
            public ModifierKeys Modifiers { get; private set; }
        }

        public class KeyChordCoordinator
        {
            /// <summary>
            /// For each gesture, whether its steps still fit the keys recorded so far; a missing
            /// entry means the gesture has not yet been checked in this sequence.
            /// </summary>
            private readonly Dictionary<KeyChordGesture, bool> candidate = new Dictionary<KeyChordGesture, bool>();

            /// <summary>
            /// Keys pressed so far in the current sequence, one per step.
            /// </summary>
            private readonly List<ActualKeyEvent> chords = new List<ActualKeyEvent>();

            /// <summary>
            /// Gestures already evaluated for the current key press; seeing one of them again
            /// signals that a new key has been pressed.
            /// </summary>
            private readonly HashSet<KeyChordGesture> processedGestures = new HashSet<KeyChordGesture>();

            public bool Matches(KeyChordGesture owner, InputEventArgs eventArgs)
            {
                KeyEventArgs keyEventArgs = eventArgs as KeyEventArgs;
                if (keyEventArgs != null)
                {
                    // Alt combinations arrive as Key.System, with the real key in SystemKey.
                    var actualKey = keyEventArgs.Key == Key.System ? keyEventArgs.SystemKey : keyEventArgs.Key;
                    if (IsKeyValid(actualKey))
                    {
                        return this.MatchesCore(owner, actualKey);
                    }
                }

                return false;
            }

            private bool MatchesCore(KeyChordGesture owner, Key key)
            {
                // Modifiers come from the live keyboard state at the time of the event.
                var keyEvent = new ActualKeyEvent(key, Keyboard.Modifiers);

                if (this.chords.Count == 0)
                {
                    this.candidate.Clear();
                }

                bool isNewChord = false;
                // The first gesture asked again marks the next key press. If no gesture still
                // fits, the sequence restarts; otherwise the new key is appended as the next step.
                // This relies on the same gestures being evaluated on each key press.
                if (processedGestures.Contains(owner))
                {
                    processedGestures.Clear();

                    if (this.candidate.Values.All(v => !v))
                    {
                        this.ClearState();
                    }
                    isNewChord = true;
                }

                processedGestures.Add(owner);

                if (!candidate.ContainsKey(owner))
                {
                    this.candidate[owner] = true;
                }

                // Only the first gesture evaluated for a key press records the key; later ones
                // reuse it.
                if (this.chords.Count == 0 || isNewChord)
                {
                    this.chords.Add(keyEvent);
                }

                // Example with steps Ctrl+K, Ctrl+C: after Ctrl+K one key is recorded, step 0 fits
                // and the counts differ, so the result is false. After Ctrl+C both recorded keys
                // fit and both counts are 2, so the state clears and true is returned. A gesture
                // with fewer steps than recorded keys drops out.
                if (this.candidate[owner])
                {
                    if (owner.Gestures.Count < this.chords.Count)
                    {
                        this.candidate[owner] = false;
                    }
                    else
                    {
                        for (int i = 0; i < this.chords.Count; i++)
                        {
                            if (!owner.Gestures[i].Matches(this.chords[i].Modifiers, this.chords[i].Key))
                            {
                                this.candidate[owner] = false;
                                break;
                            }
                        }

                        if (this.candidate[owner])
                        {
                            if (owner.Gestures.Count == this.chords.Count)
                            {
                                this.ClearState();
                                return true;
                            }
                        }
                    }
                }

                return false;
            }

            private void ClearState()
            {
                this.chords.Clear();
                this.candidate.Clear();
            }

            /// <summary>
            /// Bare modifiers, Caps Lock, None and unresolved System keys never count as steps, so
            /// holding Ctrl before pressing K adds no extra step.
            /// </summary>
            private static bool IsKeyValid(Key key)
            {
                switch (key)
                {
                    case Key.None:
                    case Key.Capital:
                    case Key.LeftCtrl:
                    case Key.LeftShift:
                    case Key.LeftAlt:
                    case Key.RightCtrl:
                    case Key.RightShift:
                    case Key.RightAlt:
                    case Key.System:
                        return false;

                    default:
                        return true;
                }
            }
        }

        public KeyChordGesture()
        {
            this.gestures = new KeyChordGestureItemCollection();
        }

        public KeyChordGestureItemCollection Gestures
        {
            get
            {
                return this.gestures;
            }
        }

        /// <summary>
        ///     Tests equality between this instance and another object.
        /// </summary>
        public override bool Equals(object obj)
        {
            KeyChordGesture other = obj as KeyChordGesture;
            if (other == null)
            {
                return false;
            }

            if (this.gestures.Count != other.gestures.Count)
            {
                return false;
            }

            // Equal when both have the same items in the same order, compared with object.Equals.
            return !this.gestures.Zip(other.gestures, object.Equals).Any(areEqual => !areEqual);
        }

        /// <summary>
        ///     Serves as the default hash function.
        /// </summary>
        public override int GetHashCode()
        {
            // An XOR of item hashes ignores order, which stays consistent with Equals because
            // equal gestures have equal items; an empty gesture hashes to 0.
            int hash = 0;
            foreach (var gestureItem in this.gestures)
            {
                hash = hash ^ gestureItem.GetHashCode();
            }

            return hash;
        }

        /// <summary>
        ///     Returns a human readable string representation of the KeyChordGesture
        /// </summary>
        public override string ToString()
        {
            return KeyChordGestureConverter.GestureToString(this);
        }

        /// <summary>
        /// Used to determine whether this gesture has been performed
        /// </summary>
        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            // The attached coordinator needs a DependencyObject, so other targets never match.
            DependencyObject dependencyObject = targetElement as DependencyObject;
            if (dependencyObject == null)
            {
                return false;
            }

            var coordinator = KeyChordGesture.GetOrCreateCoordinator(dependencyObject);

            return coordinator.Matches(this, inputEventArgs);
        }
    }
}
