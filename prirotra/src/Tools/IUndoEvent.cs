/*
 * Internal contract for actions that can be undone and redone.
 */
namespace prirotra.Tools
{
    interface IUndoEvent
    {
        void Undo();
        void Redo();
    }
}
