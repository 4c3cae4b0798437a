/*
 * Provides one process-wide set of named string handlers and broadcasts each logged message to all
 * of them. The instance and its dictionary are both created lazily on first access. Registration
 * order is kept only as far as the dictionary's enumeration order goes. Nothing here locks, so
 * callers on several threads share the same unguarded dictionary.
 */
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.LoggingManagement
{
    public class EventManager
    {

        static EventManager _instance;
        public static EventManager instance
        {
            get { 
            
                // Created on the first read of instance; every later read returns that same
                // object.
                if (_instance == null)
                    _instance = new EventManager();

                return _instance; 
            }
        }
        Dictionary<string, Action<string>> _funcs;
        Dictionary<string, Action<string>> funcs
        {
            get {

                // Lazy creation means Register, UnRegister and log all work on a fresh instance
                // without any setup call.
                if(_funcs == null)
                    _funcs = new Dictionary<string, Action<string>>();

                return _funcs;
            }
        }

        public void Register(string name , Action<string> action)
        {
            // Dictionary.Add throws ArgumentException when the name is already registered, so a
            // handler must be unregistered before its name is reused.
            funcs.Add(name, action);
        }

        public void UnRegister(string name)
        {
            // Removing a name that was never registered just returns false and does not throw.
            funcs.Remove(name);
        }

        public void log(string param)
        {
            // Each handler gets the same string. An exception from one handler propagates out and
            // the remaining handlers are not called. A handler that registers or unregisters while
            // this loop runs makes the enumeration throw.
            foreach(var f in funcs)
            {
                f.Value.Invoke(param);
            }
        }        
    }
}
