/*
 * Tracks sixteen invoke-ID slots for one meter connection and reads or writes the invoke ID
 * carried in get, set and action APDUs. A caller claims a free slot with Next, stamps that number
 * into an outgoing request with setInvokeID, and later passes the sent and received APDUs to
 * CheckInvokeID. CheckInvokeID frees the slot once a response ends its exchange and reports
 * whether the two IDs match. Every slot change after construction goes through one lock object, so
 * several threads can share an instance. When no slot is free, Next either clears all slots and
 * retries or sets totallyBusy and throws.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using System;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter
{
    public class InvokeIdManager
    {

        /// <summary>
        /// State of one slot; the slot index is the invoke ID itself, so slot 5 being busy means ID
        /// 5 is in use.
        /// </summary>
        public enum InvokeStatus
        {
            busy,
            free

        }

        /// <summary>
        /// Number of slots, so IDs run from 0 to 15. releaseInvokeID indexes the array directly, so
        /// a value outside 0..15 throws IndexOutOfRangeException.
        /// </summary>
        public const int INVOKING_COUNT = 16;
        /// <summary>
        /// Indexed by invoke ID; after the constructor, each method in this class reads or writes
        /// it only while holding lockInvoke.
        /// </summary>
        InvokeStatus[] invokeIDs;
        /// <summary>
        /// Private monitor shared by all slot operations, so the scan and the claim in Next cannot
        /// interleave with another thread's scan or release.
        /// </summary>
        Object lockInvoke = new Object();
        public InvokeIdManager()
        {
            // All slots start free, so the first call to Next returns 0.
            invokeIDs = new InvokeStatus[INVOKING_COUNT];
            for (int i = 0; i < INVOKING_COUNT; i++)
            {
                invokeIDs[i] = InvokeStatus.free;
            }
            // Starts false; within this class only Next changes it, and only to true when it gives
            // up.
            totallyBusy = false;
        }
        ///<summary>
        ///<para>
        /// This method work when invokeIDManager has more than 16 invokeID for different request
        /// As we need to make sure that while working with handling communication module we need to free invokeIDs which has finished of the
        /// communication.
        ///</para>
        /// <returns>
        /// Boolean wether all of the locked InvokedIds for individual request has finished it's communication with meter or not.
        ///</returns>
        /// </summary>
        public bool SafeToRelease()
        {
            try
            {
                lock (lockInvoke)
                {
                    // Any busy slot means some request has not yet seen its final response, so the
                    // scan stops at the first one.
                    for (int i = 0; i < INVOKING_COUNT; i++)
                    {
                        if (invokeIDs[i] == InvokeStatus.busy)
                        {
                            return false;
                        }
                    }
                   // Reached only when all 16 slots are free, so releaseAll at this point would
                   // drop no ID still in use.
                   return true;

                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        ///<summary>
        ///<para>
        /// This method work when invokeIDManager doesn't have an invokeID free to use
        ///  if it is true it is useful to wait until the meter is free and set and not follow what this meter indicated 
        ///  befor if not this meter is not able to do any request until it is restarted
        ///</para>
        /// <returns>
        /// Boolean flag for inability or possibility of the meter to comminicate
        ///</returns>
        /// </summary>
        public bool totallyBusy { get; set; }
        /// <summary>
        /// Claims the lowest free slot and returns its index as the invoke ID. Example: slots 0 and
        /// 1 are busy and 2 is free, so slot 2 is marked busy and 2 is returned. The scan and the
        /// claim happen under one lock, so two threads cannot receive the same ID.
        /// </summary>
        public int Next(bool autoClear)
        {
            lock (lockInvoke)
            {
                for (int i = 0; i < INVOKING_COUNT; i++)
                {
                    if (invokeIDs[i] == InvokeStatus.free)
                    {
                        invokeIDs[i] = InvokeStatus.busy;
                        return i;
                    }
                }
            }

            // Reached only when all 16 slots were busy. The lock is already released here, so
            // releaseAll and the retry each take it afresh.
            if (autoClear)
            {
                // Frees every slot, including those of requests still waiting for replies, so IDs
                // handed out before the clear can be handed out again.
                releaseAll();
                // Passing false stops the recursion after one retry: the retry normally returns 0,
                // but if other threads refill all slots first, it throws instead of clearing
                // again.
                return Next(false);
            }
            else
            {
                // Set before throwing so that callers can see the meter had no ID left; it stays
                // true until something outside this method sets it back.
                totallyBusy = true;
                throw new Exception("Meter is busy and no invokeId can be allocated");
            }
        }
        /// <summary>
        /// Marks one ID free without checking that it was busy, so releasing the same ID twice has
        /// no further effect; the value must be 0 to 15.
        /// </summary>
        public void releaseInvokeID(int invokeID)
        {
            lock (lockInvoke)
            {
                invokeIDs[invokeID] = InvokeStatus.free;
            }
        }
        public void releaseAll()
        {
            lock (lockInvoke)
            {
                for (int i = 0; i < INVOKING_COUNT; i++)
                {
                    invokeIDs[i] = InvokeStatus.free;
                }
            }

        }
        /// <summary>
        /// Frees the received response's slot when that response ends its exchange, then returns
        /// whether the sent and received invoke IDs are equal. The release depends only on the
        /// received ID, not on the match, so a response with a different ID still frees its own
        /// slot. If neither APDU is a handled type, both IDs are -1 and the method returns true.
        /// </summary>
        public bool CheckInvokeID(APDU sentApdu, APDU receivedApdu)
        {

            // getInvokeID returns -1 for any type it does not handle.
            int s = getInvokeID(sentApdu);
            int d = getInvokeID(receivedApdu);
            {
                // -1 means the received APDU carries no ID this class can read, so no slot is
                // touched.
                if (d != -1)
                {
                    // Release invokeID
                    if (receivedApdu.GetType().IsSubclassOf(typeof(Get_Response)))
                    {
                        // Block-by-block get responses keep the slot busy until the block flagged
                        // last arrives. Example: with sent ID 3, blocks whose last_block is false
                        // leave slot 3 busy, and the last one frees it. Any other get response
                        // subtype frees the slot at once.
                        if (receivedApdu.GetType() == typeof(Get_Response_With_Datablock) ||
                              receivedApdu.GetType().IsSubclassOf(typeof(Get_Response_With_Datablock)))
                        {
                            // The cast cannot fail because the test above matched this class or a
                            // subclass of it.
                            if (((Get_Response_With_Datablock)receivedApdu).result.last_block)
                            {
                                releaseInvokeID(d);
                            }
                        }
                        else
                        {
                            releaseInvokeID(d);
                        }
                    }
                    // Only final set responses free the slot. Set_Response_Datablock answers an
                    // intermediate block, matches none of these tests, and leaves the slot busy.
                    if (receivedApdu.GetType().IsSubclassOf(typeof(Set_Response)))
                    {
                        if (receivedApdu.GetType() == typeof(Set_Response_Last_DataBlock) ||
                       receivedApdu.GetType().IsSubclassOf(typeof(Set_Response_Last_DataBlock)))
                        {
                            releaseInvokeID(d);
                        }
                        if (receivedApdu.GetType() == typeof(Set_Response_Last_Datablock_With_List) ||
                      receivedApdu.GetType().IsSubclassOf(typeof(Set_Response_Last_Datablock_With_List)))
                        {
                            releaseInvokeID(d);
                        }
                        if (receivedApdu.GetType() == typeof(Set_Response_Normal) ||
              receivedApdu.GetType().IsSubclassOf(typeof(Set_Response_Normal)))
                        {
                            releaseInvokeID(d);
                        }
                        if (receivedApdu.GetType() == typeof(Set_Response_With_List) ||
              receivedApdu.GetType().IsSubclassOf(typeof(Set_Response_With_List)))
                        {
                            releaseInvokeID(d);
                        }
                    }
                    // Action responses follow the get pattern: a parameter-block response frees
                    // the slot only when flagged last, normal and list responses free it at once,
                    // and Action_Response_Next_Pblock frees nothing.
                    if (receivedApdu.GetType().IsSubclassOf(typeof(Action_Response)))
                    {
                        if (receivedApdu.GetType() == typeof(Action_Response_With_Pblock) ||
              receivedApdu.GetType().IsSubclassOf(typeof(Action_Response_With_Pblock)))
                        {
                            // For action blocks the last-block flag sits in pblock, while for get
                            // blocks it sits in result.
                            if (((Action_Response_With_Pblock)receivedApdu).pblock.last_block)
                            {
                                releaseInvokeID(d);
                            }
                        }
                        if (receivedApdu.GetType() == typeof(Action_Response_Normal) ||
                        receivedApdu.GetType().IsSubclassOf(typeof(Action_Response_Normal)))
                        {
                            releaseInvokeID(d);
                        }
                        if (receivedApdu.GetType() == typeof(Action_Response_With_List) ||
              receivedApdu.GetType().IsSubclassOf(typeof(Action_Response_With_List)))
                        {
                            releaseInvokeID(d);
                        }

                    }
                }
            }
            // The comparison runs after any release, so a true result does not mean the slot is
            // still held.
            if (s == d)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads the invoke ID by testing the APDU's runtime type against each known subtype and
        /// casting to the first match. Each family test uses IsSubclassOf, so an instance whose
        /// exact type is the family base itself falls through. Any unlisted type yields -1, which
        /// lies outside the 0..15 range that Next hands out.
        /// </summary>
        public static int getInvokeID(APDU apdu)
        {

            if (apdu.GetType().IsSubclassOf(typeof(Action_Response)))
            {
                if ((apdu.GetType() == typeof(Action_Response_Next_Pblock)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Action_Response_Next_Pblock))))
                {
                    return ((Action_Response_Next_Pblock)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Action_Response_Normal)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Action_Response_Normal))))
                {
                    return ((Action_Response_Normal)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Action_Response_With_List)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Action_Response_With_List))))
                {
                    return ((Action_Response_With_List)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Action_Response_With_Pblock)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Action_Response_With_Pblock))))
                {
                    return ((Action_Response_With_Pblock)apdu).invokeID_and_priority.invoke_id;
                }
            }
            // Requests are listed as well as responses, so CheckInvokeID can read the ID of the
            // sent APDU for its comparison.
            if (apdu.GetType().IsSubclassOf(typeof(Action_Request)))
            {
                if ((apdu.GetType() == typeof(Action_Request_Next_Pblock)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Action_Request_Next_Pblock))))
                {
                    return ((Action_Request_Next_Pblock)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Action_Request_Normal)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Action_Request_Normal))))
                {
                    return ((Action_Request_Normal)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Action_Request_With_First_Pblock)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Action_Request_With_First_Pblock))))
                {
                    return ((Action_Request_With_First_Pblock)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Action_Request_With_List)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Action_Request_With_List))))
                {
                    return ((Action_Request_With_List)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Action_Request_With_List_And_First_Pblock)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Action_Request_With_List_And_First_Pblock))))
                {
                    return ((Action_Request_With_List_And_First_Pblock)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Action_Request_With_Pblock)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Action_Request_With_Pblock))))
                {
                    return ((Action_Request_With_Pblock)apdu).invokeID_and_priority.invoke_id;
                }


            }
            if (apdu.GetType().IsSubclassOf(typeof(Get_Response)))
            {
                if ((apdu.GetType() == typeof(Get_Response_Normal)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Get_Response_Normal))))
                {
                    return ((Get_Response_Normal)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Get_Response_With_Datablock)) ||
                   (apdu.GetType().IsSubclassOf(typeof(Get_Response_With_Datablock))))
                {
                    return ((Get_Response_With_Datablock)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Get_Response_With_List)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Get_Response_With_List))))
                {
                    return ((Get_Response_With_List)apdu).invokeID_and_priority.invoke_id;
                }
            }

            if (apdu.GetType().IsSubclassOf(typeof(Get_Request)))
            {
                if ((apdu.GetType() == typeof(Get_Request_Next)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Get_Request_Next))))
                {
                    return ((Get_Request_Next)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Get_Request_Normal)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Get_Request_Normal))))
                {
                    return ((Get_Request_Normal)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Get_Request_With_List)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Get_Request_With_List))))
                {
                    return ((Get_Request_With_List)apdu).invokeID_and_priority.invoke_id;
                }
            }

            // Unlike the release logic in CheckInvokeID, this lookup includes the intermediate
            // Set_Response_Datablock, so its ID can still be read and compared even though it
            // frees no slot.
            if (apdu.GetType().IsSubclassOf(typeof(Set_Response)))
            {
                if ((apdu.GetType() == typeof(Set_Response_Datablock)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Set_Response_Datablock))))
                {
                    return ((Set_Response_Datablock)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Set_Response_Last_DataBlock)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Set_Response_Last_DataBlock))))
                {
                    return ((Set_Response_Last_DataBlock)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Set_Response_Last_Datablock_With_List)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Set_Response_Last_Datablock_With_List))))
                {
                    return ((Set_Response_Last_Datablock_With_List)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Set_Response_Normal)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Set_Response_Normal))))
                {
                    return ((Set_Response_Normal)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Set_Response_With_List)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Set_Response_With_List))))
                {
                    return ((Set_Response_With_List)apdu).invokeID_and_priority.invoke_id;
                }
            }
            if (apdu.GetType().IsSubclassOf(typeof(Set_Request)))
            {
                if ((apdu.GetType() == typeof(Set_Request_Normal)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Set_Request_Normal))))
                {
                    return ((Set_Request_Normal)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Set_Request_With_Datablock)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Set_Request_With_Datablock))))
                {
                    return ((Set_Request_With_Datablock)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Set_Request_With_First_DataBlock)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Set_Request_With_First_DataBlock))))
                {
                    return ((Set_Request_With_First_DataBlock)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Set_Request_With_List)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Set_Request_With_List))))
                {
                    return ((Set_Request_With_List)apdu).invokeID_and_priority.invoke_id;
                }
                if ((apdu.GetType() == typeof(Set_Request_With_List_And_First_Datablock)) ||
                    (apdu.GetType().IsSubclassOf(typeof(Set_Request_With_List_And_First_Datablock))))
                {
                    return ((Set_Request_With_List_And_First_Datablock)apdu).invokeID_and_priority.invoke_id;
                }

            }
            // CheckInvokeID relies on this -1 to skip any release.
            return -1;
        }
        /// <summary>
        /// Writes an invoke ID into an APDU, normally the number from Next, before it is sent.
        /// Responses go through the same per-subtype casts as getInvokeID, while requests are cast
        /// straight to their family base. The tests are separate ifs, not a chain, so a type that
        /// matches several of them receives the same value each time. An unhandled type is left
        /// unchanged without any error.
        /// </summary>
        public void setInvokeID(APDU apdu, byte invokeId)
        {
            {
                if (apdu.GetType().IsSubclassOf(typeof(Action_Response)))
                {
                    if ((apdu.GetType() == typeof(Action_Response_Next_Pblock)) ||
                        (apdu.GetType().IsSubclassOf(typeof(Action_Response_Next_Pblock))))
                    {
                        ((Action_Response_Next_Pblock)apdu).invokeID_and_priority.invoke_id = invokeId;
                    }
                    if ((apdu.GetType() == typeof(Action_Response_Normal)) ||
                        (apdu.GetType().IsSubclassOf(typeof(Action_Response_Normal))))
                    {
                        ((Action_Response_Normal)apdu).invokeID_and_priority.invoke_id = invokeId;
                    }
                    if ((apdu.GetType() == typeof(Action_Response_With_List)) ||
                        (apdu.GetType().IsSubclassOf(typeof(Action_Response_With_List))))
                    {
                        ((Action_Response_With_List)apdu).invokeID_and_priority.invoke_id = invokeId;
                    }
                    if ((apdu.GetType() == typeof(Action_Response_With_Pblock)) ||
                        (apdu.GetType().IsSubclassOf(typeof(Action_Response_With_Pblock))))
                    {
                        ((Action_Response_With_Pblock)apdu).invokeID_and_priority.invoke_id = invokeId;
                    }
                }
                // One cast to the base class writes the field for every action request subtype at
                // once.
                if (apdu.GetType().IsSubclassOf(typeof(Action_Request)))
                {
                    ((Action_Request)apdu).invokeID_and_priority.invoke_id = invokeId;
                }
                if (apdu.GetType().IsSubclassOf(typeof(Get_Response)))
                {
                    if ((apdu.GetType() == typeof(Get_Response_Normal)) ||
                        (apdu.GetType().IsSubclassOf(typeof(Get_Response_Normal))))
                    {
                        ((Get_Response_Normal)apdu).invokeID_and_priority.invoke_id = invokeId;
                    }
                    if ((apdu.GetType() == typeof(Get_Response_With_Datablock)) ||
                       (apdu.GetType().IsSubclassOf(typeof(Get_Response_With_Datablock))))
                    {
                        ((Get_Response_With_Datablock)apdu).invokeID_and_priority.invoke_id = invokeId;
                    }
                    if ((apdu.GetType() == typeof(Get_Response_With_List)) ||
                        (apdu.GetType().IsSubclassOf(typeof(Get_Response_With_List))))
                    {
                        ((Get_Response_With_List)apdu).invokeID_and_priority.invoke_id = invokeId;
                    }
                }

                // As with action requests, the base-class cast reaches every get request subtype.
                if (apdu.GetType().IsSubclassOf(typeof(Get_Request)))
                {
                    ((Get_Request)apdu).invokeID_and_priority.invoke_id = invokeId;
                }

                if (apdu.GetType().IsSubclassOf(typeof(Set_Response)))
                {
                    if ((apdu.GetType() == typeof(Set_Response_Datablock)) ||
                        (apdu.GetType().IsSubclassOf(typeof(Set_Response_Datablock))))
                    {
                        ((Set_Response_Datablock)apdu).invokeID_and_priority.invoke_id = invokeId;
                    }
                    if ((apdu.GetType() == typeof(Set_Response_Last_DataBlock)) ||
                        (apdu.GetType().IsSubclassOf(typeof(Set_Response_Last_DataBlock))))
                    {
                        ((Set_Response_Last_DataBlock)apdu).invokeID_and_priority.invoke_id = invokeId;
                    }
                    if ((apdu.GetType() == typeof(Set_Response_Last_Datablock_With_List)) ||
                        (apdu.GetType().IsSubclassOf(typeof(Set_Response_Last_Datablock_With_List))))
                    {
                        ((Set_Response_Last_Datablock_With_List)apdu).invokeID_and_priority.invoke_id = invokeId;
                    }
                    if ((apdu.GetType() == typeof(Set_Response_Normal)) ||
                        (apdu.GetType().IsSubclassOf(typeof(Set_Response_Normal))))
                    {
                        ((Set_Response_Normal)apdu).invokeID_and_priority.invoke_id = invokeId;
                    }
                    if ((apdu.GetType() == typeof(Set_Response_With_List)) ||
                        (apdu.GetType().IsSubclassOf(typeof(Set_Response_With_List))))
                    {
                        ((Set_Response_With_List)apdu).invokeID_and_priority.invoke_id = invokeId;
                    }
                }
                // The set request branch also uses the base-class cast, so every set request
                // subtype gets the ID.
                if (apdu.GetType().IsSubclassOf(typeof(Set_Request)))
                {
                    ((Set_Request)apdu).invokeID_and_priority.invoke_id = invokeId;

                }


            }
        }
    }
}
