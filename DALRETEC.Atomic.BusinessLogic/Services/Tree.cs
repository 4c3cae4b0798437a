/*
 * Turns a parsed xDLMS APDU into an HETreeNode tree for display. makeTreeNode switches on the APDU
 * tag and hands the four supported Get responses and Set_Response_Normal to typed builders; every
 * other tag yields null. Each builder makes a root labelled "Run N", then adds the tag, the
 * invoke-id-and-priority fields and the response results. It passes TLV values to makeDataNode,
 * which recurses through arrays and structures, while makeNode turns single fields into text
 * labels.
 */
using System;
using System.Collections.Generic;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;

namespace DALRETEC.Atomic.BusinessLogic.Services
{
   /// <summary>
   /// Each instance wraps one APDU; every call of makeTreeNode that builds a tree takes a new run
   /// number.
   /// </summary>
   public class Tree
    { 
        /// <summary>
        /// Shared by all instances and incremented after each read, so roots are numbered Run 1,
        /// Run 2 and so on across every Tree in the process.
        /// </summary>
        public static int nodeNumber = 1;

        private XDLMS_APDU apduStruct;

        public Tree(XDLMS_APDU apduStruct)
        {
            this.apduStruct = apduStruct;
        }


        public HETreeNode makeTreeNode()
        {
            // Tags with only a break reach the null return below, so callers must handle null.
            switch (apduStruct.tag)
            {
                case TAG.PLAIN_APPLICATION_ASSOSIATION:
                    break;
                case TAG.CIPHERED_APPLICATION_ASSOSIATION:
                    break;
                case TAG.OBIS:
                    break;
                case TAG.BASIC_TLV:
                    break;
                case TAG.ECDSA_SIGNATURE:
                    break;

                #region Cosem Class

                case TAG.Get_Response_With_List:
                    return makeTreeNode((Get_Response_With_List)apduStruct);

                case TAG.Get_Response_Normal___Data_Access_Result:
                    return makeTreeNode((Get_Response_Normal___Data_Access_Result)apduStruct);

                case TAG.Get_Response_Normal___Data:
                    return makeTreeNode((Get_Response_Normal___Data)apduStruct);

                case TAG.Unconfirmed_Write_Request:
                    break;

                case TAG.Unconfirmed_Confirm_Request:
                    break;

                case TAG.Unconfirmed_Confirm_800C_Request:
                    break;

                case TAG.Unconfirmed_Write_CFF_Request:
                    break;

                case TAG.Get_Response_With_DataBlock___raw_data:
                    return makeTreeNode((Get_Response_With_DataBlock___raw_data)apduStruct);

                case TAG.Set_Request_With_DataBlock:
                    break;

                case TAG.Set_Response_Normal:
                    return makeDataNode((Set_Response_Normal)apduStruct);

                case TAG.Set_Response_Datablock:
                    break;

                case TAG.EventNotification_4200:
                    break;

                case TAG.EventNotification_4300:
                    break;

                #endregion

                case TAG.HLSnon_Encrypted_Req:
                    break;
                case TAG.HLSnon_Encrypted_resp:
                    break;
                case TAG.HLSEncrypted:
                    break;
                case TAG.SETsignature:
                    break;
                case TAG.GMACsignature:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Layout: the tag, the invoke id and priority with its five subfields, the result, then
        /// the data access result; no TLV is involved.
        /// </summary>
        private HETreeNode makeTreeNode(Get_Response_Normal___Data_Access_Result apduGetResponseWithDataBlock__RawData)
        {
            HETreeNode node;
            List<HETreeNode> nodes;

            // The post-increment labels this root with the current number, then moves the shared
            // counter on, so the first tree built reads Run 1.
            node = new HETreeNode("Run " + nodeNumber++.ToString());
            nodes = new List<HETreeNode>();
            nodes.Add(new HETreeNode(makeNode(apduGetResponseWithDataBlock__RawData.apduTAG)));
            // The label comes from makeNode; the five subfields become this node's children, each
            // captioned by name.
            nodes.Add(new HETreeNode(makeNode(apduGetResponseWithDataBlock__RawData.invokeID_and_priority), new HETreeNode[]
            { new HETreeNode(makeNode("invoke_id",apduGetResponseWithDataBlock__RawData.invokeID_and_priority.invoke_id)),
              new HETreeNode(makeNode("resv1",apduGetResponseWithDataBlock__RawData.invokeID_and_priority.resv1)),
              new HETreeNode(makeNode("resv2",apduGetResponseWithDataBlock__RawData.invokeID_and_priority.resv2)),
              new HETreeNode(makeNode("service_class",apduGetResponseWithDataBlock__RawData.invokeID_and_priority.service_class)),
              new HETreeNode(makeNode("priority",apduGetResponseWithDataBlock__RawData.invokeID_and_priority.priority))}));
            nodes.Add(new HETreeNode(makeNode(apduGetResponseWithDataBlock__RawData.result)));
            nodes.Add(new HETreeNode(makeNode(apduGetResponseWithDataBlock__RawData.data_access_result)));

            node.nodes.AddRange(nodes.ToArray());
            return node;

        }

        /// <summary>
        /// Items come out flat under "List Items". For each index there is an "ItemN" label and its
        /// result, then either the data and its value (four nodes in all) or the access result
        /// (three nodes).
        /// </summary>
        private HETreeNode makeTreeNode(Get_Response_With_List apduGetResponseWithList)
        {
            HETreeNode node;
            List<HETreeNode> nodes;

            node = new HETreeNode("Run " + nodeNumber++.ToString());
            nodes = new List<HETreeNode>();
            nodes.Add(new HETreeNode(makeNode(apduGetResponseWithList.apduTAG)));
            nodes.Add(new HETreeNode(makeNode(apduGetResponseWithList.invokeID_and_priority), new HETreeNode[]
            { new HETreeNode(makeNode("invoke_id",apduGetResponseWithList.invokeID_and_priority.invoke_id)),
              new HETreeNode(makeNode("resv1",apduGetResponseWithList.invokeID_and_priority.resv1)),
              new HETreeNode(makeNode("resv2",apduGetResponseWithList.invokeID_and_priority.resv2)),
              new HETreeNode(makeNode("service_class",apduGetResponseWithList.invokeID_and_priority.service_class)),
              new HETreeNode(makeNode("priority",apduGetResponseWithList.invokeID_and_priority.priority))}));

            // j counts DATA results and f counts the others, so dataTlvs and data_access_results
            // are read in step with results. Example: results DATA, error, DATA read dataTlvs[0],
            // then data_access_results[0], then dataTlvs[1].
            int j = 0, f = 0;
            HETreeNode node1 = new HETreeNode("List Items");

            // elementsCount bounds the loop, so results must hold at least that many entries, and
            // each side list must hold as many entries as there are results of its kind.
            for (int i = 0; i < apduGetResponseWithList.elementsCount; i++)
            {
                node1.nodes.Add(new HETreeNode(("Item" + i.ToString())));
                node1.nodes.Add(new HETreeNode(makeNode(apduGetResponseWithList.results[i])));
                // Only a DATA result has an entry in dataTlvs; any other result has one in
                // data_access_results.
                if (apduGetResponseWithList.results[i] == Contracts.Enums.Get_Data_Result.DATA)
                {
                    node1.nodes.Add(new HETreeNode(makeNode(apduGetResponseWithList.dataTlvs[j].data)));
                    if (apduGetResponseWithList.dataTlvs[j].tlv != null)
                    {
                        HETreeNode valNode = makeDataNode(apduGetResponseWithList.dataTlvs[j].tlv);
                        node1.nodes.Add(valNode);
                    }
                    else
                    {
                        node1.nodes.Add(new HETreeNode("TLV NULL"));
                    }
                    j++;
                }
                else
                {
                    node1.nodes.Add(new HETreeNode(makeNode(apduGetResponseWithList.data_access_results[f])));
                    f++;
                }

            }
            nodes.Add(node1);
            node.nodes.AddRange(nodes.ToArray());


            return node ;
        }

        /// <summary>
        /// Single-value response: after the tag, invoke id and result come the data field and then
        /// its decoded TLV, or a "TLV NULL" marker when none was parsed.
        /// </summary>
        private HETreeNode makeTreeNode(Get_Response_Normal___Data apduGetResponseNormalDataStruct)
        {
            HETreeNode node;
            List<HETreeNode> nodes;

            node = new HETreeNode("Run " + nodeNumber++.ToString());
            nodes = new List<HETreeNode>();
            nodes.Add(new HETreeNode(makeNode(apduGetResponseNormalDataStruct.apduTAG)));
            nodes.Add(new HETreeNode(makeNode(apduGetResponseNormalDataStruct.invokeID_and_priority), new HETreeNode[]
            { new HETreeNode(makeNode("invoke_id",apduGetResponseNormalDataStruct.invokeID_and_priority.invoke_id)),
              new HETreeNode(makeNode("resv1",apduGetResponseNormalDataStruct.invokeID_and_priority.resv1)),
              new HETreeNode(makeNode("resv2",apduGetResponseNormalDataStruct.invokeID_and_priority.resv2)),
              new HETreeNode(makeNode("service_class",apduGetResponseNormalDataStruct.invokeID_and_priority.service_class)),
              new HETreeNode(makeNode("priority",apduGetResponseNormalDataStruct.invokeID_and_priority.priority))}));
            nodes.Add(new HETreeNode(makeNode(apduGetResponseNormalDataStruct.result)));
            nodes.Add(new HETreeNode(makeNode(apduGetResponseNormalDataStruct.data)));
            if (apduGetResponseNormalDataStruct.tlv != null)
            {
                HETreeNode  dataNode = makeDataNode(apduGetResponseNormalDataStruct.tlv);
                nodes.Add(dataNode);
            }
            else
            {
                nodes.Add(new HETreeNode("TLV NULL"));
            }

            node.nodes.AddRange(nodes.ToArray());
            return node;
        }

        /// <summary>
        /// Uses the list layout when dataTlvs is present, otherwise the single-TLV layout,
        /// otherwise a marker node; each branch attaches the children to the root on its own.
        /// </summary>
        private HETreeNode makeTreeNode(Get_Response_With_DataBlock___raw_data apduGetResponseWithDataBlock__RawData)
        {
            HETreeNode node;
            List<HETreeNode> nodes;

            node = new HETreeNode("Run " + nodeNumber++.ToString());
            nodes = new List<HETreeNode>();
            nodes.Add(new HETreeNode(makeNode(apduGetResponseWithDataBlock__RawData.apduTAG)));
            nodes.Add(new HETreeNode(makeNode(apduGetResponseWithDataBlock__RawData.invokeID_and_priority), new HETreeNode[]
            { new HETreeNode(makeNode("invoke_id",apduGetResponseWithDataBlock__RawData.invokeID_and_priority.invoke_id)),
              new HETreeNode(makeNode("resv1",apduGetResponseWithDataBlock__RawData.invokeID_and_priority.resv1)),
              new HETreeNode(makeNode("resv2",apduGetResponseWithDataBlock__RawData.invokeID_and_priority.resv2)),
              new HETreeNode(makeNode("service_class",apduGetResponseWithDataBlock__RawData.invokeID_and_priority.service_class)),
              new HETreeNode(makeNode("priority",apduGetResponseWithDataBlock__RawData.invokeID_and_priority.priority))}));

            // A non-null dataTlvs marks a block holding a list of results; the root's own result
            // field is not shown in this branch.
            if (apduGetResponseWithDataBlock__RawData.dataTlvs != null)
            {
                int j = 0, f = 0;
                HETreeNode node1 = new HETreeNode("List Items");
                
                // Here results.Count bounds the loop, and the same j and f pairing as in the list
                // response maps each result to its data or its access result.
                for (int i = 0; i < apduGetResponseWithDataBlock__RawData.results.Count; i++)
                {
                    node1.nodes.Add(new HETreeNode(("Item" + i.ToString())));
                    node1.nodes.Add(new HETreeNode(makeNode(apduGetResponseWithDataBlock__RawData.results[i])));
                    if (apduGetResponseWithDataBlock__RawData.results[i] == Contracts.Enums.Get_Data_Result.DATA)
                    {
                        node1.nodes.Add(new HETreeNode(makeNode(apduGetResponseWithDataBlock__RawData.dataTlvs[j].data)));
                        if (apduGetResponseWithDataBlock__RawData.dataTlvs[j].tlv!=null)
                        {
                            HETreeNode valNode = makeDataNode(apduGetResponseWithDataBlock__RawData.dataTlvs[j].tlv);
                            node1.nodes.Add(valNode) ;
                        }
                        else
                        {
                            node1.nodes.Add(new HETreeNode("TLV NULL"));
                        }
                        j++;
                    }
                    else
                    {
                        node1.nodes.Add(new HETreeNode(makeNode(apduGetResponseWithDataBlock__RawData.data_access_results[f])));
                        f++;
                    }

                }
                nodes.Add(node1);
                node.nodes.AddRange(nodes.ToArray());
            }
            else
            {
                // Without a list, the block carries one TLV, and the tree shows the result, the
                // TLV's type and its value subtree.
                if (apduGetResponseWithDataBlock__RawData.tlv != null)
                {
                    nodes.Add(new HETreeNode(makeNode(apduGetResponseWithDataBlock__RawData.result)));
                    nodes.Add(new HETreeNode(makeNode(apduGetResponseWithDataBlock__RawData.tlv.Type)));
                    HETreeNode valNode = makeDataNode(apduGetResponseWithDataBlock__RawData.tlv);
                    nodes.Add(valNode);
                    node.nodes.AddRange(nodes.ToArray());

                }
                else
                {
                    // Shown when the block carried neither a list nor a single value; the root
                    // still lists the tag and the invoke id.
                    nodes.Add(new HETreeNode("TLV and DataTLVs are NULL"));
                    node.nodes.AddRange(nodes.ToArray());
                }
            }
            return node;
        }

        /// <summary>
        /// Set responses carry no data, so the tree stops at the tag, the invoke id and the result.
        /// </summary>
        private HETreeNode makeDataNode(Set_Response_Normal apduSetResponseNormal)
        {
            HETreeNode node;
            List<HETreeNode> nodes;

            node = new HETreeNode("Run " + nodeNumber++.ToString());
            nodes = new List<HETreeNode>();
            nodes.Add(new HETreeNode(makeNode(apduSetResponseNormal.apduTAG)));
            nodes.Add(new HETreeNode(makeNode(apduSetResponseNormal.invokeID_and_priority), new HETreeNode[]
            { new HETreeNode(makeNode("invoke_id",apduSetResponseNormal.invokeID_and_priority.invoke_id)),
              new HETreeNode(makeNode("resv1",apduSetResponseNormal.invokeID_and_priority.resv1)),
              new HETreeNode(makeNode("resv2",apduSetResponseNormal.invokeID_and_priority.resv2)),
              new HETreeNode(makeNode("service_class",apduSetResponseNormal.invokeID_and_priority.service_class)),
              new HETreeNode(makeNode("priority",apduSetResponseNormal.invokeID_and_priority.priority))}));
            nodes.Add(new HETreeNode(makeNode(apduSetResponseNormal.result)));

            node.nodes.AddRange(nodes.ToArray());
            return node;

        }

        /// <summary>
        /// Reference types, including strings and nested structures, show only their type name.
        /// Value types such as enums and numbers show "Type = value", for example "Get_Data_Result
        /// = DATA". A null argument throws on GetType.
        /// </summary>
        private string makeNode(object o)
        {
            if (o.GetType().IsClass)
            {     
                return o.GetType().Name;
            }
            return o.GetType().Name + " = " + o.ToString();
        }

        /// <summary>
        /// Same rule with a caption: a value field holding 5 shows as "invoke_id  = 5", with two
        /// spaces before the sign, and a reference type shows as "caption TypeName".
        /// </summary>
        private string makeNode(string s,object o)
        {
            if (o.GetType().IsClass)
            {
                return s + " " + o.GetType().Name ;
            }
            return s + "  = " + o.ToString();
        }

        /// <summary>
        /// Recursive: a null TLV gives a placeholder, arrays and structures give one node per
        /// element, and anything else becomes a leaf "value = ..." built from val.ToString().
        /// </summary>
        private HETreeNode makeDataNode(Contracts.TLV tlv)
        {
            if (tlv == null)
            {
                return new HETreeNode("TLV Under Construction...");
            }
            else if (tlv.Type == Contracts.Data_Formats.Data.array)
            {
                // For an array, val must be a TLV[]; each element, null ones included, is rendered
                // through this method.
                Contracts.TLV[] arr = (Contracts.TLV[])tlv.val;
                List<HETreeNode> nodes = new List<HETreeNode>();
                foreach (Contracts.TLV tlv1 in arr)
                {
                    nodes.Add(makeDataNode(tlv1));
                }
                return new HETreeNode("values", nodes.ToArray());
            }
            else if (tlv.Type == Contracts.Data_Formats.Data.structure)
            {
                List<HETreeNode> nodes = new List<HETreeNode>();
                nodes.Add(new HETreeNode("{\r\n"));
                // Only the first ts.len entries of tlvs are shown, between brace nodes. Example: a
                // structure of the values 1 and 2 yields "Struct values" with the children "{",
                // "value = 1", "value = 2" and "}", with the braces keeping their line breaks.
                Contracts.TlvStruct ts = (Contracts.TlvStruct)tlv.val;
                for (int i = 0; i < ts.len; i++)
                {
                    nodes.Add(makeDataNode(ts.tlvs[i]));
                }
                nodes.Add(new HETreeNode("\r\n}"));


                return new HETreeNode("Struct values", nodes.ToArray());
            }
            else
            {
                // A leaf with a null val shows "value = Null" instead of throwing.
                if (tlv.val != null)
                    return new HETreeNode("value = " + tlv.val.ToString());
                return new HETreeNode("value = Null");
            }
        }
    }
}
