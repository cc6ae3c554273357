/*
 * Keeps a browser-style back and forward history of folder paths for an ASP.NET control. Enter
 * puts the current path on the back stack and drops forward entries, while Prev and Next move the
 * current path between the two stacks. Both stacks and the current path go into view state as a
 * Triplet and are read back on the next request.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace demo
{
    public class FolderNavigator : Control
    {
        string currentPath;
        public string Path
        { get { return currentPath; } }
        Stack<string> Prevs=new Stack<string>();
        Stack<string> Nexts = new Stack<string>();

        public FolderNavigator()
        {

        }

        public FolderNavigator(string current)
        {
            currentPath = current;        
        }

        public void Enter(string path)
        {
            // With no current path yet, the first Enter only sets it, so no null goes onto the
            // back stack.
            if (currentPath == null)
                currentPath = path;
            else
            {
                Prevs.Push(currentPath);
                currentPath = path;
                // Entering a new path drops the forward history, as a browser does.
                Nexts.Clear();
            }        
        }

        public string Next()
        {
            if (Nexts.Count == 0)
                throw new InvalidOperationException("后继中没有内容！");
            Prevs.Push(currentPath);
            currentPath = Nexts.Pop();
            return currentPath;
        }

        public string Prev()
        {
            if (Prevs.Count == 0)
                throw new InvalidOperationException("前面内容内容！");
            Nexts.Push(currentPath);
            currentPath = Prevs.Pop();
            return currentPath;
        }

        protected override void LoadViewState(object state)
        {
            Triplet myState = state as Triplet;

            if (myState != null)
            {
                Prevs.Clear();
                Nexts.Clear();
                currentPath = myState.Third as string;
                string[] urls = myState.First as string[];

                // ToArray lists a stack top first, so pushing from the last element back restores
                // the order. For example, a back stack built by pushing a then b saves as {b, a},
                // and pushing a then b leaves b on top again.
                for (int i = urls.Length - 1; i >= 0; i--)
                {
                    Prevs.Push(urls[i]);
                }

                urls= myState.Second as string[];
                for (int i = urls.Length - 1; i >= 0; i--)
                {
                    Nexts.Push(urls[i]);
                }
            }
        }

        protected override object SaveViewState()
        {
            string[] Older = Prevs.ToArray();
            string[] AfterI = Nexts.ToArray();
            Triplet state = new Triplet();
            state.First = Older;
            state.Second = AfterI;
            state.Third = currentPath;
            return state;
        }
    }
}
