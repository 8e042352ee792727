/*
 * Keeps a global undo and redo history of IUndoEvent objects, plus a game component that polls the
 * keyboard each update to trigger them. Add records a new event and clears the redo stack; Undo
 * undoes the newest event and moves it from history to future, and Redo does the reverse.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace prirotra.Tools {
    static class KeyCom {
        public class KeycheckComponent : GameComponent {
            private KeyboardState ks, ksLast;
            public Keys UndoKey = Keys.Z;
            public Keys UndoModifier = Keys.LeftControl;
            public Keys RedoKey = Keys.X;
            public Keys RedoModifier = Keys.LeftControl;
            public KeycheckComponent() : base(null) {
                ksLast = new KeyboardState();
            }

            /// <summary>
            /// A shortcut fires only on the frame its key goes down while the modifier is held,
            /// since ksLast is the previous frame's state, so holding the keys does not repeat it;
            /// Undo is checked first, so pressing both only undoes.
            /// </summary>
            public override void Update(GameTime gameTime) {
                ksLast = ks;
                ks = Keyboard.GetState();

                if(ks.IsKeyDown(UndoModifier) && ks.IsKeyDown(UndoKey) && ksLast.IsKeyUp(UndoKey)) {
                    KeyCom.Undo();
                } else if(ks.IsKeyDown(RedoModifier) && ks.IsKeyDown(RedoKey) && ksLast.IsKeyUp(RedoKey)) {
                    KeyCom.Redo();
                }

                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Only the starting capacity of history; Push grows the stack past it.
        /// </summary>
        private static int historyLen = 200;
        private static Stack<IUndoEvent> history = new Stack<IUndoEvent>(historyLen);
        private static Stack<IUndoEvent> future = new Stack<IUndoEvent>();

        public static int UndoLength {
            get {
                return history.Count;
            }
        }
        public static int RedoLength {
            get {
                return future.Count;
            }
        }

        public static void Add(IUndoEvent undoEvent) {
            history.Push(undoEvent);
            // A new action makes anything undone before it no longer redoable.
            future.Clear();
        }

        public static void Undo() {
            if(history.Count == 0) return;
            IUndoEvent uev = history.Pop();
            uev.Undo();
            // Pushed only after Undo returns, so an event whose Undo throws is on neither stack.
            future.Push(uev);
        }
        public static void Redo() {
            if(future.Count == 0) return;
            IUndoEvent rev = future.Pop();
            rev.Redo();
            history.Push(rev);
        }
    }
}
