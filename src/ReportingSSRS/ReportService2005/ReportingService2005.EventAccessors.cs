/*
 * Defines thread-safe add and remove accessors for a series of completion events on the
 * ReportingService2005 SOAP client. Each event keeps its subscribers as one multicast delegate in
 * a field of matching name. Each accessor reads that field and builds a new invocation list with
 * Delegate.Combine or Delegate.Remove. It then publishes the list with
 * Interlocked.CompareExchange, repeating until no other thread has changed the field in between.
 * No lock is taken and no events share a field, so the accessors may be called from any thread, in
 * any order, with no setup call first.
 */
namespace ReportingSSRS.ReportService2005 {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    public partial class ReportingService2005 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Lock-free add for the backing field fireEventCompleted, used in the same shape by every event below.
        /// Delegates are immutable, so each pass builds a new invocation list and publishes it only
        /// if fireEventCompleted still holds the list it was built from. Without the retry, two threads subscribing
        /// at once could each combine onto the same old list, and one handler would be silently
        /// lost.
        /// </summary>
        public event FireEventCompletedEventHandler FireEventCompleted {
            // ComVisibleAttribute(false) keeps this accessor method out of what COM clients can
            // see. It has no effect on .NET callers, and each add and remove accessor in the file
            // carries its own copy.
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                // The field is read plainly once, before the loop. On a retry, h already holds the
                // value CompareExchange returned, which is the field's content at that moment, so
                // no second read is needed.
                FireEventCompletedEventHandler h = fireEventCompleted;
                FireEventCompletedEventHandler t;
                do {
                    // t is the list this pass builds on and expects to find in the field. It must
                    // be refreshed from h at the top of every pass. If t stayed stale, each swap
                    // would be rejected and the loop would never end.
                    t = h;
                    // Combine appends value after the existing entries, so handlers run in the
                    // order their swaps succeeded. When t is null it returns value itself, and
                    // when value is null it returns t unchanged.
                    FireEventCompletedEventHandler u = (FireEventCompletedEventHandler)System.Delegate.Combine(t, value);
                    // Worked race: two threads add A and B while the field holds X, and both start
                    // with t = X. The first builds [X, A] and swaps it in. The second builds [X,
                    // B], but CompareExchange finds [X, A], leaves it in place and returns it. The
                    // loop then runs again with t = [X, A], builds [X, A, B] and succeeds.
                    h = System.Threading.Interlocked.CompareExchange(ref fireEventCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                // Removal uses the same snapshot-and-retry shape, so an unsubscribe racing with a
                // subscribe can neither undo it nor be undone by it.
                FireEventCompletedEventHandler h = fireEventCompleted;
                FireEventCompletedEventHandler t;
                do {
                    t = h;
                    // Remove drops only the last occurrence of value: removing A from [A, B, A]
                    // yields [A, B]. If value is absent or null, Remove returns t itself, the swap
                    // replaces t with t, and the field is unchanged after one pass.
                    FireEventCompletedEventHandler u = (FireEventCompletedEventHandler)System.Delegate.Remove(t, value);
                    // Removing the last remaining handler makes u null. CompareExchange stores
                    // that null like any other value, and later adds then start again from null.
                    h = System.Threading.Interlocked.CompareExchange(ref fireEventCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for list-tasks completion, backed by listTasksCompleted. It uses the same
        /// compare-and-swap loop as FireEventCompleted, and the same rules apply for null,
        /// duplicate and absent handlers.
        /// </summary>
        public event ListTasksCompletedEventHandler ListTasksCompleted {
            // As on every accessor here, this attribute concerns only COM exposure and plays no
            // part in the thread-safety logic below it.
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                // A reader that already copied listTasksCompleted keeps invoking its old list. A handler added
                // here takes effect only on raises that read the field after the swap.
                ListTasksCompletedEventHandler h = listTasksCompleted;
                // t and h are kept apart on purpose: h is the value last observed in the field,
                // and t is the value this pass expects to replace.
                ListTasksCompletedEventHandler t;
                do {
                    t = h;
                    // Adding the same handler twice is allowed. Combine appends a second entry, so
                    // the handler runs twice per raise until it has been removed twice.
                    ListTasksCompletedEventHandler u = (ListTasksCompletedEventHandler)System.Delegate.Combine(t, value);
                    // This must stay a reference comparison on listTasksCompleted itself, not a copy, or the swap
                    // could never detect a concurrent change.
                    h = System.Threading.Interlocked.CompareExchange(ref listTasksCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                // Unsubscribing while the field is null does no harm. Remove(null, value) returns
                // null, and swapping null for null succeeds on the first pass.
                ListTasksCompletedEventHandler h = listTasksCompleted;
                ListTasksCompletedEventHandler t;
                do {
                    t = h;
                    // When value is itself a multicast delegate, Remove looks for its whole
                    // invocation list as one contiguous run. Removing [B, C] from [A, B, C] gives
                    // [A], while removing [A, C] leaves the list unchanged.
                    ListTasksCompletedEventHandler u = (ListTasksCompletedEventHandler)System.Delegate.Remove(t, value);
                    // A failed swap means another thread changed listTasksCompleted after t was
                    // taken. The loop then redoes the removal on that newer list rather than
                    // overwriting it.
                    h = System.Threading.Interlocked.CompareExchange(ref listTasksCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for list-roles completion, backed by listRolesCompleted, with the same retry
        /// loop and null and duplicate rules as above.
        /// </summary>
        public event ListRolesCompletedEventHandler ListRolesCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                ListRolesCompletedEventHandler h = listRolesCompleted;
                ListRolesCompletedEventHandler t;
                do {
                    t = h;
                    // The cast back to ListRolesCompletedEventHandler holds because combining two
                    // delegates of one type yields that type, and a null result casts to null.
                    // Both operands are statically of this type, so a type mismatch cannot reach
                    // Combine.
                    ListRolesCompletedEventHandler u = (ListRolesCompletedEventHandler)System.Delegate.Combine(t, value);
                    // The loop condition casts both sides to object so it tests reference
                    // identity. Delegate equality compares targets and methods instead, so a
                    // different list holding the same handlers would compare equal and end the
                    // loop before any swap had happened.
                    h = System.Threading.Interlocked.CompareExchange(ref listRolesCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                // A stale read here costs at most extra passes. CompareExchange rejects the stale
                // list and hands back the current one.
                ListRolesCompletedEventHandler h = listRolesCompleted;
                ListRolesCompletedEventHandler t;
                do {
                    t = h;
                    // Remove never alters t. It returns a new delegate, or t itself when nothing
                    // matched, so a raise already iterating t is unaffected.
                    ListRolesCompletedEventHandler u = (ListRolesCompletedEventHandler)System.Delegate.Remove(t, value);
                    // Removing a handler does not stop a raise that copied listRolesCompleted
                    // earlier from calling it. Only raises that read the field after this swap see
                    // the handler gone.
                    h = System.Threading.Interlocked.CompareExchange(ref listRolesCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for create-role completion, backed by createRoleCompleted. The accessors follow
        /// the same compare-and-swap pattern.
        /// </summary>
        public event CreateRoleCompletedEventHandler CreateRoleCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                CreateRoleCompletedEventHandler h = createRoleCompleted;
                CreateRoleCompletedEventHandler t;
                do {
                    t = h;
                    // Each add takes time in proportion to the current number of handlers, because
                    // Combine copies the whole invocation list into u, and every retry repeats
                    // that copy.
                    CreateRoleCompletedEventHandler u = (CreateRoleCompletedEventHandler)System.Delegate.Combine(t, value);
                    // A thread that loses the race is never blocked; it simply recomputes. Every
                    // failed pass means another thread's swap succeeded, so the accessors as a
                    // group always make progress, though one thread can retry many times under
                    // heavy contention.
                    h = System.Threading.Interlocked.CompareExchange(ref createRoleCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                // The remove accessor shares the createRoleCompleted field with add above, so both
                // must use CompareExchange on it for either to stay correct.
                CreateRoleCompletedEventHandler h = createRoleCompleted;
                CreateRoleCompletedEventHandler t;
                do {
                    t = h;
                    // Remove matches handlers by target and method, not by object reference. A new
                    // delegate built from the same method on the same instance therefore removes
                    // the one added earlier.
                    CreateRoleCompletedEventHandler u = (CreateRoleCompletedEventHandler)System.Delegate.Remove(t, value);
                    // If another thread adds a handler between the read and this swap, the swap
                    // fails and the removal is redone on the list that includes the new handler,
                    // so that handler survives.
                    h = System.Threading.Interlocked.CompareExchange(ref createRoleCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for delete-role completion, backed by deleteRoleCompleted. The accessors follow
        /// the same compare-and-swap pattern.
        /// </summary>
        public event DeleteRoleCompletedEventHandler DeleteRoleCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                DeleteRoleCompletedEventHandler h = deleteRoleCompleted;
                DeleteRoleCompletedEventHandler t;
                do {
                    t = h;
                    // Adding a multicast value appends all of its entries in their own order:
                    // adding [P, Q] to [A] gives [A, P, Q].
                    DeleteRoleCompletedEventHandler u = (DeleteRoleCompletedEventHandler)System.Delegate.Combine(t, value);
                    // If the field goes back to the same reference t between the read and this
                    // swap, the swap still succeeds, and the result is right. u depends only on
                    // what t contains, so it is the correct new list for the field as it stands.
                    h = System.Threading.Interlocked.CompareExchange(ref deleteRoleCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                DeleteRoleCompletedEventHandler h = deleteRoleCompleted;
                DeleteRoleCompletedEventHandler t;
                do {
                    t = h;
                    // A subscriber must remove exactly the delegate it added. Removing some other
                    // method leaves the list as it was, and no error is reported.
                    DeleteRoleCompletedEventHandler u = (DeleteRoleCompletedEventHandler)System.Delegate.Remove(t, value);
                    // Neither accessor reports an outcome, so a caller cannot tell whether the
                    // removal found its handler.
                    h = System.Threading.Interlocked.CompareExchange(ref deleteRoleCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for get-role-properties completion, backed by getRolePropertiesCompleted. The accessors
        /// follow the same compare-and-swap pattern.
        /// </summary>
        public event GetRolePropertiesCompletedEventHandler GetRolePropertiesCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                GetRolePropertiesCompletedEventHandler h = getRolePropertiesCompleted;
                GetRolePropertiesCompletedEventHandler t;
                do {
                    t = h;
                    // Subscribing a null handler does nothing. Combine returns t, the swap
                    // replaces t with itself, and the loop exits on the first pass without
                    // throwing.
                    GetRolePropertiesCompletedEventHandler u = (GetRolePropertiesCompletedEventHandler)System.Delegate.Combine(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref getRolePropertiesCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                GetRolePropertiesCompletedEventHandler h = getRolePropertiesCompleted;
                GetRolePropertiesCompletedEventHandler t;
                do {
                    t = h;
                    // The same null rule holds on removal: a remove of null never throws and never
                    // changes getRolePropertiesCompleted.
                    GetRolePropertiesCompletedEventHandler u = (GetRolePropertiesCompletedEventHandler)System.Delegate.Remove(t, value);
                    // On success the field holds u, and the returned h equals t, which is the only
                    // way out of the loop.
                    h = System.Threading.Interlocked.CompareExchange(ref getRolePropertiesCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for set-role-properties completion, backed by setRolePropertiesCompleted. The accessors
        /// follow the same compare-and-swap pattern.
        /// </summary>
        public event SetRolePropertiesCompletedEventHandler SetRolePropertiesCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                SetRolePropertiesCompletedEventHandler h = setRolePropertiesCompleted;
                SetRolePropertiesCompletedEventHandler t;
                do {
                    t = h;
                    // Handler order in u follows the order in which swaps succeeded, not the order
                    // in which threads entered add. A thread that lost a race ends up after the
                    // one that beat it.
                    SetRolePropertiesCompletedEventHandler u = (SetRolePropertiesCompletedEventHandler)System.Delegate.Combine(t, value);
                    // Both arguments to CompareExchange are typed as the handler delegate, so the
                    // generic overload is used and no cast from object is needed on the result.
                    h = System.Threading.Interlocked.CompareExchange(ref setRolePropertiesCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                SetRolePropertiesCompletedEventHandler h = setRolePropertiesCompleted;
                SetRolePropertiesCompletedEventHandler t;
                do {
                    t = h;
                    // Removal also takes time in proportion to the list length, because Remove
                    // scans for a match and copies the remaining entries into a new delegate.
                    SetRolePropertiesCompletedEventHandler u = (SetRolePropertiesCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref setRolePropertiesCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for get-system-policies completion, backed by getSystemPoliciesCompleted. The accessors
        /// follow the same compare-and-swap pattern.
        /// </summary>
        public event GetSystemPoliciesCompletedEventHandler GetSystemPoliciesCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                GetSystemPoliciesCompletedEventHandler h = getSystemPoliciesCompleted;
                GetSystemPoliciesCompletedEventHandler t;
                do {
                    t = h;
                    // Combining never mutates an existing delegate. Even a single-handler field
                    // holding X stays the same object, and u is a separate two-entry delegate.
                    GetSystemPoliciesCompletedEventHandler u = (GetSystemPoliciesCompletedEventHandler)System.Delegate.Combine(t, value);
                    // The invariant kept is that getSystemPoliciesCompleted always holds null or
                    // the list produced by applying each successful add and remove in swap order,
                    // with none skipped.
                    h = System.Threading.Interlocked.CompareExchange(ref getSystemPoliciesCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                GetSystemPoliciesCompletedEventHandler h = getSystemPoliciesCompleted;
                GetSystemPoliciesCompletedEventHandler t;
                do {
                    t = h;
                    // Worked removal: with [A, B] in the field and A being removed, u is B alone.
                    // If another thread has meanwhile added C, the swap fails and the next pass
                    // removes A from [A, B, C], giving [B, C].
                    GetSystemPoliciesCompletedEventHandler u = (GetSystemPoliciesCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref getSystemPoliciesCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for set-system-policies completion, backed by setSystemPoliciesCompleted. The accessors
        /// follow the same compare-and-swap pattern.
        /// </summary>
        public event SetSystemPoliciesCompletedEventHandler SetSystemPoliciesCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                SetSystemPoliciesCompletedEventHandler h = setSystemPoliciesCompleted;
                SetSystemPoliciesCompletedEventHandler t;
                do {
                    t = h;
                    // Subscribing the same instance method twice on different objects gives two
                    // distinct entries. Removing one of them leaves the other, since the targets
                    // differ.
                    SetSystemPoliciesCompletedEventHandler u = (SetSystemPoliciesCompletedEventHandler)System.Delegate.Combine(t, value);
                    // Writing setSystemPoliciesCompleted directly instead of through
                    // CompareExchange would let a write land between another thread's read and its
                    // swap, and that thread's work would then be discarded by this one.
                    h = System.Threading.Interlocked.CompareExchange(ref setSystemPoliciesCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                SetSystemPoliciesCompletedEventHandler h = setSystemPoliciesCompleted;
                SetSystemPoliciesCompletedEventHandler t;
                do {
                    t = h;
                    SetSystemPoliciesCompletedEventHandler u = (SetSystemPoliciesCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref setSystemPoliciesCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for get-policies completion, backed by getPoliciesCompleted. The accessors follow
        /// the same compare-and-swap pattern.
        /// </summary>
        public event GetPoliciesCompletedEventHandler GetPoliciesCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                GetPoliciesCompletedEventHandler h = getPoliciesCompleted;
                GetPoliciesCompletedEventHandler t;
                do {
                    t = h;
                    // The delegate passed in as value is stored by reference inside u, so the
                    // handler's target object stays reachable as long as the list holds it.
                    GetPoliciesCompletedEventHandler u = (GetPoliciesCompletedEventHandler)System.Delegate.Combine(t, value);
                    // A successful pass returns t, which also means no thread has published
                    // anything between this pass's read and its swap.
                    h = System.Threading.Interlocked.CompareExchange(ref getPoliciesCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                GetPoliciesCompletedEventHandler h = getPoliciesCompleted;
                GetPoliciesCompletedEventHandler t;
                do {
                    t = h;
                    // Removing a handler added twice removes only one entry. After two adds of A
                    // and one remove, a raise still calls A once.
                    GetPoliciesCompletedEventHandler u = (GetPoliciesCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref getPoliciesCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for set-policies completion, backed by setPoliciesCompleted. The accessors follow
        /// the same compare-and-swap pattern.
        /// </summary>
        public event SetPoliciesCompletedEventHandler SetPoliciesCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                SetPoliciesCompletedEventHandler h = setPoliciesCompleted;
                SetPoliciesCompletedEventHandler t;
                do {
                    t = h;
                    // Adding to a field that holds null makes u the value delegate itself, and
                    // that is what the swap stores.
                    SetPoliciesCompletedEventHandler u = (SetPoliciesCompletedEventHandler)System.Delegate.Combine(t, value);
                    // This accessor touches only setPoliciesCompleted. Subscribing here does not
                    // change any other event's list, and no other event's traffic makes this loop
                    // retry.
                    h = System.Threading.Interlocked.CompareExchange(ref setPoliciesCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                SetPoliciesCompletedEventHandler h = setPoliciesCompleted;
                SetPoliciesCompletedEventHandler t;
                do {
                    t = h;
                    // When the field holds exactly value and nothing else, Remove returns null, so
                    // the event has no handlers after the swap.
                    SetPoliciesCompletedEventHandler u = (SetPoliciesCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref setPoliciesCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for inherit-parent-security completion, backed by inheritParentSecurityCompleted. The
        /// accessors follow the same compare-and-swap pattern.
        /// </summary>
        public event InheritParentSecurityCompletedEventHandler InheritParentSecurityCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                InheritParentSecurityCompletedEventHandler h = inheritParentSecurityCompleted;
                InheritParentSecurityCompletedEventHandler t;
                do {
                    t = h;
                    // Combine here cannot throw for a type mismatch, because t, value and u all
                    // share InheritParentSecurityCompletedEventHandler.
                    InheritParentSecurityCompletedEventHandler u = (InheritParentSecurityCompletedEventHandler)System.Delegate.Combine(t, value);
                    // Retries here are caused only by other add or remove calls on
                    // inheritParentSecurityCompleted. Reading the field to raise the event never
                    // writes it, so raising never causes a retry.
                    h = System.Threading.Interlocked.CompareExchange(ref inheritParentSecurityCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                InheritParentSecurityCompletedEventHandler h = inheritParentSecurityCompleted;
                InheritParentSecurityCompletedEventHandler t;
                do {
                    t = h;
                    // Removal works on t, the snapshot, not on the live field. A handler added
                    // after the snapshot is seen on a retry, because the failed swap hands back
                    // the newer list.
                    InheritParentSecurityCompletedEventHandler u = (InheritParentSecurityCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref inheritParentSecurityCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for get-system-permissions completion, backed by getSystemPermissionsCompleted. The
        /// accessors follow the same compare-and-swap pattern.
        /// </summary>
        public event GetSystemPermissionsCompletedEventHandler GetSystemPermissionsCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                GetSystemPermissionsCompletedEventHandler h = getSystemPermissionsCompleted;
                GetSystemPermissionsCompletedEventHandler t;
                do {
                    t = h;
                    // Each successful pass replaces the field with exactly one new object, so a
                    // reader sees either the whole old list or the whole new one, never a
                    // half-built list.
                    GetSystemPermissionsCompletedEventHandler u = (GetSystemPermissionsCompletedEventHandler)System.Delegate.Combine(t, value);
                    // The loop compares against t, not against the value read at entry. After a
                    // failed pass, t has moved to the newer list, and success is measured against
                    // that.
                    h = System.Threading.Interlocked.CompareExchange(ref getSystemPermissionsCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                GetSystemPermissionsCompletedEventHandler h = getSystemPermissionsCompleted;
                GetSystemPermissionsCompletedEventHandler t;
                do {
                    t = h;
                    // Remove with a null field and a null value returns null, and the swap stores
                    // null back, so unsubscribing with nothing subscribed is a no-op.
                    GetSystemPermissionsCompletedEventHandler u = (GetSystemPermissionsCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref getSystemPermissionsCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for get-permissions completion, backed by getPermissionsCompleted. The accessors
        /// follow the same compare-and-swap pattern.
        /// </summary>
        public event GetPermissionsCompletedEventHandler GetPermissionsCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                GetPermissionsCompletedEventHandler h = getPermissionsCompleted;
                GetPermissionsCompletedEventHandler t;
                do {
                    t = h;
                    // A handler that subscribes more than once to getPermissionsCompleted must
                    // unsubscribe as many times to be fully removed.
                    GetPermissionsCompletedEventHandler u = (GetPermissionsCompletedEventHandler)System.Delegate.Combine(t, value);
                    // Under no contention this loop runs once: one read, one combine and one
                    // successful swap.
                    h = System.Threading.Interlocked.CompareExchange(ref getPermissionsCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                GetPermissionsCompletedEventHandler h = getPermissionsCompleted;
                GetPermissionsCompletedEventHandler t;
                do {
                    t = h;
                    // Removal picks the last match, so after subscribing A, then B, then A again,
                    // an unsubscribe of A keeps the earlier A and the call order becomes A then B.
                    GetPermissionsCompletedEventHandler u = (GetPermissionsCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref getPermissionsCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for logon-user completion, backed by logonUserCompleted. The accessors follow
        /// the same compare-and-swap pattern.
        /// </summary>
        public event LogonUserCompletedEventHandler LogonUserCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                LogonUserCompletedEventHandler h = logonUserCompleted;
                LogonUserCompletedEventHandler t;
                do {
                    t = h;
                    // u is published only by the swap. If the swap fails, that u is discarded and
                    // never seen by any reader.
                    LogonUserCompletedEventHandler u = (LogonUserCompletedEventHandler)System.Delegate.Combine(t, value);
                    // The retry keeps both a logon-user subscription and a concurrent one from
                    // another thread. Both appear in logonUserCompleted once their loops finish,
                    // in the order their swaps won.
                    h = System.Threading.Interlocked.CompareExchange(ref logonUserCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                LogonUserCompletedEventHandler h = logonUserCompleted;
                LogonUserCompletedEventHandler t;
                do {
                    t = h;
                    // A removal racing another removal of the same handler, each having found one
                    // copy, removes two entries in total. If only one copy existed, the second
                    // pass finds none and leaves the list unchanged.
                    LogonUserCompletedEventHandler u = (LogonUserCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref logonUserCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for logoff completion, backed by logoffCompleted. The accessors follow the
        /// same compare-and-swap pattern.
        /// </summary>
        public event LogoffCompletedEventHandler LogoffCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                LogoffCompletedEventHandler h = logoffCompleted;
                LogoffCompletedEventHandler t;
                do {
                    t = h;
                    // The same rules for null, duplicate and multicast values described for the
                    // other events apply unchanged to logoffCompleted.
                    LogoffCompletedEventHandler u = (LogoffCompletedEventHandler)System.Delegate.Combine(t, value);
                    // Success here does not mean handlers will run. They run only when a raise
                    // reads logoffCompleted and finds them in the list.
                    h = System.Threading.Interlocked.CompareExchange(ref logoffCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                LogoffCompletedEventHandler h = logoffCompleted;
                LogoffCompletedEventHandler t;
                do {
                    t = h;
                    LogoffCompletedEventHandler u = (LogoffCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref logoffCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for create-model completion, backed by createModelCompleted. The accessors follow
        /// the same compare-and-swap pattern.
        /// </summary>
        public event CreateModelCompletedEventHandler CreateModelCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                CreateModelCompletedEventHandler h = createModelCompleted;
                CreateModelCompletedEventHandler t;
                do {
                    t = h;
                    // Combining onto a list holding n handlers yields n + 1 entries, or n + k when
                    // value itself holds k entries.
                    CreateModelCompletedEventHandler u = (CreateModelCompletedEventHandler)System.Delegate.Combine(t, value);
                    // A thread may see the field change several times before its swap wins. Each
                    // retry costs only one Combine and one CompareExchange, and no lock is held.
                    h = System.Threading.Interlocked.CompareExchange(ref createModelCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                CreateModelCompletedEventHandler h = createModelCompleted;
                CreateModelCompletedEventHandler t;
                do {
                    t = h;
                    // When t is null, Remove returns null whatever value is, so u is null and the
                    // swap leaves the field null.
                    CreateModelCompletedEventHandler u = (CreateModelCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref createModelCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for get-model-definition completion, backed by getModelDefinitionCompleted. The
        /// accessors follow the same compare-and-swap pattern.
        /// </summary>
        public event GetModelDefinitionCompletedEventHandler GetModelDefinitionCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                GetModelDefinitionCompletedEventHandler h = getModelDefinitionCompleted;
                GetModelDefinitionCompletedEventHandler t;
                do {
                    t = h;
                    // The new handler always goes after every handler already present in t,
                    // including any that a concurrent add published just before this pass's read.
                    GetModelDefinitionCompletedEventHandler u = (GetModelDefinitionCompletedEventHandler)System.Delegate.Combine(t, value);
                    // The result of CompareExchange is kept in h, not discarded, so a failed pass
                    // feeds the newer list straight into the next one.
                    h = System.Threading.Interlocked.CompareExchange(ref getModelDefinitionCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                GetModelDefinitionCompletedEventHandler h = getModelDefinitionCompleted;
                GetModelDefinitionCompletedEventHandler t;
                do {
                    t = h;
                    // Removal leaves the remaining handlers in their original relative order:
                    // removing B from [A, B, C] gives [A, C].
                    GetModelDefinitionCompletedEventHandler u = (GetModelDefinitionCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref getModelDefinitionCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for set-model-definition completion, backed by setModelDefinitionCompleted. The
        /// accessors follow the same compare-and-swap pattern.
        /// </summary>
        public event SetModelDefinitionCompletedEventHandler SetModelDefinitionCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                SetModelDefinitionCompletedEventHandler h = setModelDefinitionCompleted;
                SetModelDefinitionCompletedEventHandler t;
                do {
                    t = h;
                    // setModelDefinitionCompleted and getModelDefinitionCompleted are separate
                    // fields. Adding here never changes what the get-model-definition event calls.
                    SetModelDefinitionCompletedEventHandler u = (SetModelDefinitionCompletedEventHandler)System.Delegate.Combine(t, value);
                    // The swap is the only write to the field in this accessor, so any failure
                    // before it, such as an exception, leaves the field untouched.
                    h = System.Threading.Interlocked.CompareExchange(ref setModelDefinitionCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                SetModelDefinitionCompletedEventHandler h = setModelDefinitionCompleted;
                SetModelDefinitionCompletedEventHandler t;
                do {
                    t = h;
                    // A removal that finds nothing returns t, and the swap is then a harmless
                    // write of the same reference.
                    SetModelDefinitionCompletedEventHandler u = (SetModelDefinitionCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref setModelDefinitionCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for list-model-perspectives completion, backed by listModelPerspectivesCompleted. The
        /// accessors follow the same compare-and-swap pattern.
        /// </summary>
        public event ListModelPerspectivesCompletedEventHandler ListModelPerspectivesCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                ListModelPerspectivesCompletedEventHandler h = listModelPerspectivesCompleted;
                ListModelPerspectivesCompletedEventHandler t;
                do {
                    t = h;
                    // Adding a delegate that is equal by target and method to one already present
                    // still appends a new entry; Combine does not skip duplicates.
                    ListModelPerspectivesCompletedEventHandler u = (ListModelPerspectivesCompletedEventHandler)System.Delegate.Combine(t, value);
                    // Two adds that both fail once still both succeed eventually, since each retry
                    // starts from a list that includes whatever the other thread published.
                    h = System.Threading.Interlocked.CompareExchange(ref listModelPerspectivesCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                ListModelPerspectivesCompletedEventHandler h = listModelPerspectivesCompleted;
                ListModelPerspectivesCompletedEventHandler t;
                do {
                    t = h;
                    // Removing a multicast value only matches when its entries appear in the same
                    // order in t. [B, A] does not match inside [A, B].
                    ListModelPerspectivesCompletedEventHandler u = (ListModelPerspectivesCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref listModelPerspectivesCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for get-user-model completion, backed by getUserModelCompleted. The accessors
        /// follow the same compare-and-swap pattern.
        /// </summary>
        public event GetUserModelCompletedEventHandler GetUserModelCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                GetUserModelCompletedEventHandler h = getUserModelCompleted;
                GetUserModelCompletedEventHandler t;
                do {
                    t = h;
                    // Handlers subscribed here are held strongly by getUserModelCompleted until
                    // they are removed.
                    GetUserModelCompletedEventHandler u = (GetUserModelCompletedEventHandler)System.Delegate.Combine(t, value);
                    // Equality on the loop exit is identity of the list object, so two lists built
                    // separately with the same handlers never count as a match.
                    h = System.Threading.Interlocked.CompareExchange(ref getUserModelCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                GetUserModelCompletedEventHandler h = getUserModelCompleted;
                GetUserModelCompletedEventHandler t;
                do {
                    t = h;
                    // After an unsubscribe, a handler that was also added under another event
                    // stays on that other event's list, since each event has its own field.
                    GetUserModelCompletedEventHandler u = (GetUserModelCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref getUserModelCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for list-model-item-children completion, backed by listModelItemChildrenCompleted. The
        /// accessors follow the same compare-and-swap pattern.
        /// </summary>
        public event ListModelItemChildrenCompletedEventHandler ListModelItemChildrenCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                ListModelItemChildrenCompletedEventHandler h = listModelItemChildrenCompleted;
                ListModelItemChildrenCompletedEventHandler t;
                do {
                    t = h;
                    // A value that is already a combined list keeps its internal order when
                    // appended, and later entries in t are never moved ahead of it.
                    ListModelItemChildrenCompletedEventHandler u = (ListModelItemChildrenCompletedEventHandler)System.Delegate.Combine(t, value);
                    // If listModelItemChildrenCompleted changes between the read and the swap,
                    // CompareExchange returns that newer list, and the next pass rebuilds u on it
                    // so nothing is lost.
                    h = System.Threading.Interlocked.CompareExchange(ref listModelItemChildrenCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                ListModelItemChildrenCompletedEventHandler h = listModelItemChildrenCompleted;
                ListModelItemChildrenCompletedEventHandler t;
                do {
                    t = h;
                    // Removing a handler that is still subscribed elsewhere in the same list,
                    // under a different target, leaves that other entry in place.
                    ListModelItemChildrenCompletedEventHandler u = (ListModelItemChildrenCompletedEventHandler)System.Delegate.Remove(t, value);
                    h = System.Threading.Interlocked.CompareExchange(ref listModelItemChildrenCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
        
        /// <summary>
        /// Thread-safe subscription for get-model-item-permissions completion, backed by getModelItemPermissionsCompleted. The
        /// accessors follow the same compare-and-swap pattern. Each event must name its own field
        /// in every CompareExchange, or handlers would land on another event's list.
        /// </summary>
        public event GetModelItemPermissionsCompletedEventHandler GetModelItemPermissionsCompleted {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            add {
                GetModelItemPermissionsCompletedEventHandler h = getModelItemPermissionsCompleted;
                GetModelItemPermissionsCompletedEventHandler t;
                do {
                    t = h;
                    // Null on either side of Combine returns the other side, so the first
                    // subscriber ends up stored as itself, with no wrapper list around it.
                    GetModelItemPermissionsCompletedEventHandler u = (GetModelItemPermissionsCompletedEventHandler)System.Delegate.Combine(t, value);
                    // The swap succeeds only when getModelItemPermissionsCompleted still holds
                    // exactly t. Otherwise the field is left untouched and its current value is
                    // returned for the next pass.
                    h = System.Threading.Interlocked.CompareExchange(ref getModelItemPermissionsCompleted, u, t);
                } while ((object)h != (object)t);
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            remove {
                GetModelItemPermissionsCompletedEventHandler h = getModelItemPermissionsCompleted;
                GetModelItemPermissionsCompletedEventHandler t;
                do {
                    t = h;
                    // Remove returns null when value was the only handler, t when no match is
                    // found, and otherwise a new shorter list without its last match.
                    GetModelItemPermissionsCompletedEventHandler u = (GetModelItemPermissionsCompletedEventHandler)System.Delegate.Remove(t, value);
                    // A remove racing an add on this field can finish in either order, and both
                    // outcomes keep the other thread's change.
                    h = System.Threading.Interlocked.CompareExchange(ref getModelItemPermissionsCompleted, u, t);
                } while ((object)h != (object)t);
            }
        }
    }
}
