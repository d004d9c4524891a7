/*
 * Lets an implementer receive, when shown, an action that closes it.
 */
using System;

namespace Gardezo.UnifyAndroid
{
    public interface ILargeDialogView
    {
        void OnShowing(Action close);
    }
}
