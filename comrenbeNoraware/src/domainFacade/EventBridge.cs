using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using com.renbeNor.aware.exceptions;

namespace com.renbeNor.aware.domainFacade {
    
    /// <summary>
    /// Defines a type used to bridge domain and presentation events and
    /// delegates.
    /// </summary>
    public class EventBridge {

        /// <summary>
        /// Maps a domain UID to a Presentation holding the combined delegates registered for it.
        /// </summary>
        private IDictionary _bridge;
        
        public EventBridge() {
            _bridge = new Hashtable();
        }

        #region Methods

        public void AddDelegate(ulong domainUID, ulong senderUID, Delegate presentationDelegate) {
            FatalException.CheckNullArgs(presentationDelegate);
            // The sender UID is recorded only when the entry is first created; later calls for the
            // same domain UID keep the original sender.
            Presentation presentation = (Presentation)_bridge[domainUID];
            if (presentation == null) {
                presentation = new Presentation(senderUID);
                _bridge.Add(domainUID, presentation);
            }
            presentation.Delegate = Delegate.Combine(presentation.Delegate, presentationDelegate);
        }

        public void RemoveDelegate(ulong domainUID, Delegate presentationDelegate) {
            FatalException.CheckNullArgs(presentationDelegate);
            Presentation presentation = (Presentation)_bridge[domainUID];
            if (presentation != null) {
                // When the last delegate is removed, the entry is dropped so the indexer returns
                // null again.
                presentation.Delegate = Delegate.Remove(presentation.Delegate, presentationDelegate);
                if (presentation.Delegate == null) {
                    _bridge.Remove(domainUID);
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="T:Presentation"/> object associated with <paramref name="domainUID"/>
        /// </summary>
        /// <param name="domainUID"></param>
        /// <returns></returns>
        public Presentation this[ulong domainUID] {
            get {
                // Returns null for an unknown UID, since Hashtable returns null for a missing key.
                return (Presentation)_bridge[domainUID];
            }
        }
        #endregion 

        #region Statics

        /// <summary>
        /// Invokes every target of the delegate, posting the call to the
        /// target's thread when the target requires it.
        /// </summary>
        public static void Invoke(Delegate del, object[] args) {
            if (del != null) {
                // Each target is handled on its own so that UI-bound handlers can be marshalled
                // independently of the others.
                foreach (Delegate target in del.GetInvocationList()) {
                    // First chance, see if the object supports ISynchronizeInvoke
                    ISynchronizeInvoke invoker = target.Target as ISynchronizeInvoke;

                    // If it does and it requires invokes, then do that
                    if (invoker != null && invoker.InvokeRequired) {
                        // Asynchronous: the call is posted and not awaited, so exceptions it
                        // raises do not reach this caller.
                        invoker.BeginInvoke(target, args);
                    }
                    else {
                        // If it is a control, and it doesn't require invoking, but it lacks an handle,
                        // then throw an exception cause no message will be received.
                        if (target.Target is Control && !((Control)target.Target).InvokeRequired && !((Control)target.Target).IsHandleCreated) {
                            throw new FatalException("Controls should not receive messages until their window handles have been created");
                        }

                        // Same thread so don't sweat it.
                        target.DynamicInvoke(args);
                    }
                }
            }
        }

        #endregion

        public class Presentation {

            private ulong _uid;
            private Delegate _delegate;

            public Presentation(ulong senderUID) {
                _uid = senderUID;
                _delegate = null;
            }

            /// <summary>
            /// Gets or sets the delegate assocaited with this domain object.
            /// </summary>
            /// <value></value>
            public Delegate Delegate {
                get {
                    return _delegate;
                }
                set {
                    _delegate = value;
                }
            }

            /// <summary>
            /// Gets the UID associated with the sender using these delegates.
            /// </summary>
            /// <value></value>
            public ulong SenderUID {
                get {
                    return _uid;
                }
            }
        }
    }
}
