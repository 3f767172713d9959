internal partial class Module1 {
    /// <summary>
    /// Runs qso on the entry, then frees its storage only when bit 0 of flags is set. The same
    /// pointer is returned either way: with flags 0 the entry is torn down but its memory stays
    /// with the caller, and with flags 1 the returned pointer no longer refers to live memory.
    /// </summary>
    internal static unsafe void* DeleteForceFieldScaleTableEntry(NXU.NxForceFieldScaleTableEntry* entry, uint flags) {
        qso(entry);
        if ((flags & 1u) != 0u) {
            delete((void*)entry);
        }
        return (void*)entry;
    }
    /// <summary>
    /// Same pattern, with qsb as the teardown step. Only bit 0 of flags is tested, so flags 2
    /// behaves like 0 and flags 3 like 1.
    /// </summary>
    internal static unsafe void* DeleteForceFieldShapeGroupDesc(NXU.NxForceFieldShapeGroupDesc* desc, uint flags) {
        qsb(desc);
        if ((flags & 1u) != 0u) {
            delete((void*)desc);
        }
        return (void*)desc;
    }
    internal static unsafe void* DeleteForceFieldLinearKernelDesc(NXU.NxForceFieldLinearKernelDesc* desc, uint flags) {
        qsi(desc);
        if ((flags & 1u) != 0u) {
            delete((void*)desc);
        }
        return (void*)desc;
    }
    /// <summary>
    /// quw runs before the optional free, so the teardown step still sees valid memory.
    /// </summary>
    internal static unsafe void* DeleteSceneInstanceDesc(NXU.NxSceneInstanceDesc* desc, uint flags) {
        quw(desc);
        if ((flags & 1u) != 0u) {
            delete((void*)desc);
        }
        return (void*)desc;
    }
    internal static unsafe void DestroyPhysicsSDKDesc(NXU.NxPhysicsSDKDesc* desc) {
    }
    internal static unsafe void* DeleteParameterDesc(NXU.NxParameterDesc* desc, uint flags) {
        qfv(desc);
        if ((flags & 1u) != 0u) {
            delete((void*)desc);
        }
        return (void*)desc;
    }
    /// <summary>
    /// The teardown by qfz always runs; only the release of the storage depends on bit 0 of flags.
    /// </summary>
    internal static unsafe void* DeleteConvexMeshDesc(NXU.NxConvexMeshDesc* desc, uint flags) {
        qfz(desc);
        if ((flags & 1u) != 0u) {
            delete((void*)desc);
        }
        return (void*)desc;
    }
    internal static unsafe void* DeleteHeightFieldDesc(NXU.NxHeightFieldDesc* desc, uint flags) {
        qgv(desc);
        if ((flags & 1u) != 0u) {
            delete((void*)desc);
        }
        return (void*)desc;
    }
    internal static unsafe void* DeleteCCDSkeletonDesc(NXU.NxCCDSkeletonDesc* desc, uint flags) {
        qgl(desc);
        if ((flags & 1u) != 0u) {
            delete((void*)desc);
        }
        return (void*)desc;
    }
    internal static unsafe void* DeleteClothMeshDesc(NXU.NxClothMeshDesc* desc, uint flags) {
        qhj(desc);
        if ((flags & 1u) != 0u) {
            delete((void*)desc);
        }
        return (void*)desc;
    }
    internal static unsafe void* DeleteSoftBodyMeshDesc(NXU.NxSoftBodyMeshDesc* desc, uint flags) {
        qtj(desc);
        if ((flags & 1u) != 0u) {
            delete((void*)desc);
        }
        return (void*)desc;
    }
    /// <summary>
    /// The same two-step teardown and conditional release, with qua.
    /// </summary>
    internal static unsafe void* DeleteSceneDesc(NXU.NxSceneDesc* desc, uint flags) {
        qua(desc);
        if ((flags & 1u) != 0u) {
            delete((void*)desc);
        }
        return (void*)desc;
    }
    /// <summary>
    /// puc receives the address of the slot holding the item pointer, not the item pointer itself.
    /// </summary>
    internal static unsafe void PushFluidEmitterDesc(nq* array, NXU.NxFluidEmitterDesc** item) {
        puc(array, item);
    }
    /// <summary>
    /// The array's first field is read as a pointer to contiguous element slots, and the result is
    /// the address of slot index. For example, index 3 gives the start pointer plus three slots.
    /// Index is not compared with any count here, so callers must keep it below the number of
    /// pushed items.
    /// </summary>
    internal static unsafe NXU.NxForceFieldShapeDesc** GetForceFieldShapeDescAt(np* array, uint index) {
        return *(NXU.NxForceFieldShapeDesc***)array + index;
    }
    internal static unsafe void PushForceFieldGroupReference(nr* array, NXU.NxForceFieldGroupReference** item) {
        pbj(array, item);
    }
    /// <summary>
    /// The same indexing rule as GetForceFieldShapeDescAt, over the group reference storage.
    /// </summary>
    internal static unsafe NXU.NxForceFieldGroupReference** GetForceFieldGroupReferenceAt(nr* array, uint index) {
        return *(NXU.NxForceFieldGroupReference***)array + index;
    }
    internal static unsafe void PushForceFieldScaleTableEntry(qb* array, NXU.NxForceFieldScaleTableEntry** item) {
        puq(array, item);
    }
    /// <summary>
    /// True for control bytes below 32 and for 126 and above, so 126 itself is escaped. It is also
    /// true for the ASCII codes 37, 34 and 39, which are the percent sign, the double quote and the
    /// single quote. For example, 65 gives false and 31 gives true.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool NeedsEscape(byte c) {
        return c < 32 || c >= 126 || c == 37 || c == 34 || c == 39;
    }
    /// <summary>
    /// Values 0 to 9 map onto the ASCII digits and 10 upward onto capital letters. For example, 11
    /// gives 11 - 10 + 65 = 66, which is 'B'. Only 0 to 15 yield hex digits; 16 gives 'G'.
    /// </summary>
    internal static sbyte ToHexDigit(sbyte c) {
        if (c < 10) {
            c = (sbyte)(c + 48);
        } else {
            c = (sbyte)(c - 10 + 65);
        }
        return c;
    }
    /// <summary>
    /// Accepts ASCII 0-9, a-f and A-F, the same three ranges FromHexDigit decodes. Checking here
    /// first is the only way to tell a real '0' from FromHexDigit's fallback value.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsHexDigit(sbyte c) {
        return (c >= 48 && c <= 57) || (c >= 97 && c <= 102) || (c >= 65 && c <= 70);
    }
    /// <summary>
    /// The inverse of ToHexDigit for either letter case. For example, 'b' (98) gives 98 - 97 + 10 =
    /// 11. Any byte outside the three ranges returns 0, the same as '0'.
    /// </summary>
    internal static sbyte FromHexDigit(sbyte c) {
        sbyte value = 0;
        if (c >= 48 && c <= 57) {
            value = (sbyte)(c - 48);
        } else if (c >= 97 && c <= 102) {
            value = (sbyte)(c - 97 + 10);
        } else if (c >= 65 && c <= 70) {
            value = (sbyte)(c - 65 + 10);
        }
        return value;
    }
    /// <summary>
    /// Looks up name with qyv, starting at beginNode, and reports through foundNode whether a node
    /// matched. Text is returned only when that node's first child exists and nzh reports type 4
    /// for it. A matched node with no child, or with a child of another type, sets foundNode to
    /// true but returns null, so callers must check both outputs.
    /// </summary>
    internal static unsafe sbyte* GetNodeText(sbyte* name, bool* foundNode, NXU.TiXmlNode* beginNode) {
        sbyte* text = null;
        NXU.TiXmlNode* node = qyv(name, null, beginNode);
        if (node != null) {
            *foundNode = true;
            NXU.TiXmlNode* child = nzf(node);
            if (child != null && nzh(child) == 4) {
                text = nze(child);
            }
        } else {
            *foundNode = false;
        }
        return text;
    }
    /// <summary>
    /// Only ASCII A to Z (65 to 90) count. Bytes above 127 arrive negative as sbyte and always give
    /// false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsUpperCase(sbyte c) {
        return c >= 65 && c <= 90;
    }
    /// <summary>
    /// Runs qzd, then frees the schema only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* DeleteSchemaXml(NXU.SchemaXML* schema, uint flags) {
        qzd(schema);
        if ((flags & 1u) != 0u) {
            delete((void*)schema);
        }
        return (void*)schema;
    }
    internal static unsafe void* DeleteSchemaBlock(NXU.SchemaBlock* block, uint flags) {
        qzt(block);
        if ((flags & 1u) != 0u) {
            delete((void*)block);
        }
        return (void*)block;
    }
    /// <summary>
    /// name is replaced by the result of qzq before use. The stream's first field selects the
    /// format. When it holds a SchemaXML pointer, the value goes to qzv along with name and the
    /// attribute flag. Otherwise rbb writes only the raw value, and name and attribute are not
    /// used.
    /// </summary>
    internal static unsafe void StoreUShort(NXU.SchemaStream* stream, ushort v, sbyte* name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool attribute) {
        name = qzq(name);
        NXU.SchemaXML* xml = *(NXU.SchemaXML**)stream;
        if (xml != null) {
            qzv(xml, v, name, attribute);
        } else {
            rbb(stream, v);
        }
    }
    /// <summary>
    /// All WriteBytes overloads forward to rag with a byte count; they differ only in pointer type.
    /// </summary>
    internal static unsafe void WriteBytes(NXU.SchemaStream* stream, sbyte* mem, uint size) {
        rag(stream, (void*)mem, size);
    }
    internal static unsafe void WriteBytes(NXU.SchemaStream* stream, byte* mem, uint count) {
        rag(stream, (void*)mem, count);
    }
    internal static unsafe void ReadBytes(NXU.SchemaStream* stream, sbyte* mem, uint size) {
        rah(stream, (void*)mem, size);
    }
    /// <summary>
    /// Reads exactly one byte into data.
    /// </summary>
    internal static unsafe void ReadBytes(NXU.SchemaStream* stream, byte* data) {
        rah(stream, (void*)data, 1u);
    }
    internal static unsafe void ReadBytes(NXU.SchemaStream* stream, byte* mem, uint count) {
        rah(stream, (void*)mem, count);
    }
    internal static unsafe void PushSchemaBlock(qi* array, NXU.SchemaBlock** item) {
        rcf(array, item);
    }
    /// <summary>
    /// Returns the address of slot index in the block storage. Index must stay below the number of
    /// pushed blocks.
    /// </summary>
    internal static unsafe NXU.SchemaBlock** GetSchemaBlockAt(qi* array, uint index) {
        return *(NXU.SchemaBlock***)array + index;
    }
    internal static unsafe NXU.NxTetra* GetTetraAt(no* array, uint index) {
        return *(NXU.NxTetra**)array + index;
    }
    internal static unsafe void PushSchemaClass(qj* array, NXU.SchemaClass** item) {
        rcz(array, item);
    }
    internal static unsafe NXU.SchemaClass** GetSchemaClassAt(qj* array, uint index) {
        return *(NXU.SchemaClass***)array + index;
    }
    internal static unsafe ushort* GetUShortAt(nn* array, uint index) {
        return *(ushort**)array + index;
    }
    /// <summary>
    /// Appends through rdf. GetChars returns the base pointer of the same storage that GetCharAt
    /// indexes.
    /// </summary>
    internal static unsafe void PushChar(qk* array, sbyte* item) {
        rdf(array, item);
    }
    internal static unsafe sbyte* GetCharAt(qk* array, uint index) {
        return *(sbyte**)array + index;
    }
    /// <summary>
    /// Returns the storage pointer itself, the same address GetSchemaBlockAt gives for index 0.
    /// </summary>
    internal static unsafe NXU.SchemaBlock** GetSchemaBlocks(qi* array) {
        return *(NXU.SchemaBlock***)array;
    }
    internal static unsafe sbyte* GetChars(qk* array) {
        return *(sbyte**)array;
    }
    /// <summary>
    /// Walks the global list headed by lsx, where each node's first field is the next pointer. Next
    /// is read before the node is deleted because the node's memory is gone afterwards. After the
    /// walk the head and both counters ltf and lsz are reset, so clearing an empty list leaves the
    /// same state.
    /// </summary>
    internal static unsafe void ClearStringList() {
        NXU.StringList* node = lsx;
        while (node != null) {
            NXU.StringList* next = *(NXU.StringList**)node;
            delete((void*)node);
            node = next;
        }
        lsx = null;
        ltf = 0;
        lsz = 0;
    }
    /// <summary>
    /// Same walk for the instance list headed by ltc, then clears ltc, ltg and lsy.
    /// </summary>
    internal static unsafe void ClearInstanceList() {
        NXU.InstanceList* node = ltc;
        while (node != null) {
            NXU.InstanceList* next = *(NXU.InstanceList**)node;
            delete((void*)node);
            node = next;
        }
        ltc = null;
        ltg = 0;
        lsy = 0;
    }
    internal static unsafe void DestroyString(NXU.TiXmlString* str) {
        rhm(str);
    }
    /// <summary>
    /// Passes the suffix's characters and stored length to AppendChars, so the copy is bounded by
    /// length rather than by a terminator.
    /// </summary>
    internal static unsafe NXU.TiXmlString* AppendString(NXU.TiXmlString* str, NXU.TiXmlString* suffix) {
        return AppendChars(str, nwf(suffix), nwg(suffix));
    }
    /// <summary>
    /// Exchanges only the representation pointers kept in each string's first field. No characters
    /// are copied or freed, so each buffer's ownership moves with the swap.
    /// </summary>
    internal static unsafe void SwapStrings(NXU.TiXmlString* str, NXU.TiXmlString* other) {
        NXU.TiXmlString.Rep* rep = *(NXU.TiXmlString.Rep**)str;
        *(NXU.TiXmlString.Rep**)str = *(NXU.TiXmlString.Rep**)other;
        *(NXU.TiXmlString.Rep**)other = rep;
    }
    /// <summary>
    /// When the combined length exceeds the capacity reported by rhi, rhn is asked for the new
    /// length plus the old capacity. For example, length 10, capacity 12 and appending 5 gives
    /// newSize 15; that exceeds 12, so 27 is requested. The bytes then go to rhl, and the length is
    /// set to newSize.
    /// </summary>
    internal static unsafe NXU.TiXmlString* AppendChars(NXU.TiXmlString* str, sbyte* chars, ulong len) {
        ulong newSize = nwg(str) + len;
        if (newSize > rhi(str)) {
            rhn(str, newSize + rhi(str));
        }
        // memmove keeps the copy well defined even if chars overlaps the destination buffer.
        memmove((void*)rhl(str), (void*)chars, len);
        rhk(str, newSize);
        return str;
    }
    /// <summary>
    /// nwh sizes the string to strlen(copy) first, then memcpy copies exactly that many bytes into
    /// nwi. copy must therefore be a terminated string.
    /// </summary>
    internal static unsafe NXU.TiXmlString* InitString(NXU.TiXmlString* str, sbyte* copy) {
        nwh(str, strlen(copy));
        memcpy((void*)nwi(str), (void*)copy, nwg(str));
        return str;
    }
    /// <summary>
    /// Both AssignString overloads reduce to rho with a character pointer and a length.
    /// </summary>
    internal static unsafe NXU.TiXmlString* AssignString(NXU.TiXmlString* str, sbyte* copy) {
        return rho(str, copy, strlen(copy));
    }
    internal static unsafe NXU.TiXmlString* AssignString(NXU.TiXmlString* str, NXU.TiXmlString* copy) {
        return rho(str, nwi(copy), nwg(copy));
    }
    internal static unsafe NXU.TiXmlString* AppendString(NXU.TiXmlString* str, sbyte* suffix) {
        return AppendChars(str, suffix, strlen(suffix));
    }
    /// <summary>
    /// The search starts at position 0.
    /// </summary>
    internal static unsafe ulong FindChar(NXU.TiXmlString* str, sbyte lookup) {
        return rht(str, lookup, 0ul);
    }
    /// <summary>
    /// The cheap length comparison short-circuits first. strcmp then stops at the first zero byte,
    /// so two equal-length strings that differ only after an embedded zero compare equal.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool StringsEqual(NXU.TiXmlString* left, NXU.TiXmlString* right) {
        return nwg(left) == nwg(right) && strcmp(nzd(left), nzd(right)) == 0;
    }
    /// <summary>
    /// The out stream is treated as a TiXmlString, so writing to it is appending. Returning the
    /// stream allows chained writes.
    /// </summary>
    internal static unsafe NXU.TiXmlOutStream* WriteToStream(NXU.TiXmlOutStream* stream, NXU.TiXmlString* @in) {
        AppendString((NXU.TiXmlString*)stream, @in);
        return stream;
    }
    internal static unsafe NXU.TiXmlOutStream* WriteToStream(NXU.TiXmlOutStream* stream, sbyte* @in) {
        AppendString((NXU.TiXmlString*)stream, @in);
        return stream;
    }
    internal static unsafe NXU.TiXmlCursor* InitCursor(NXU.TiXmlCursor* cursor) {
        rhw(cursor);
        return cursor;
    }
    /// <summary>
    /// These To... conversions return their argument unchanged, because the pointer already has the
    /// requested type.
    /// </summary>
    internal static unsafe NXU.TiXmlElement* ToElement(NXU.TiXmlElement* element) {
        return element;
    }
    internal static unsafe NXU.TiXmlElement* ToElementConst(NXU.TiXmlElement* element) {
        return element;
    }
    internal static unsafe NXU.TiXmlComment* ToComment(NXU.TiXmlComment* comment) {
        return comment;
    }
    internal static unsafe NXU.TiXmlComment* ToCommentConst(NXU.TiXmlComment* comment) {
        return comment;
    }
    internal static unsafe NXU.TiXmlDeclaration* ToDeclaration(NXU.TiXmlDeclaration* declaration) {
        return declaration;
    }
    internal static unsafe NXU.TiXmlDeclaration* ToDeclarationConst(NXU.TiXmlDeclaration* declaration) {
        return declaration;
    }
    internal static unsafe NXU.TiXmlDocument* ToDocument(NXU.TiXmlDocument* document) {
        return document;
    }
    internal static unsafe NXU.TiXmlDocument* ToDocumentConst(NXU.TiXmlDocument* document) {
        return document;
    }
    /// <summary>
    /// A handle is a single node pointer stored in its first field. Null is allowed and marks an
    /// empty handle.
    /// </summary>
    internal static unsafe NXU.TiXmlHandle* InitHandle(NXU.TiXmlHandle* handle, NXU.TiXmlNode* node) {
        *(NXU.TiXmlNode**)handle = node;
        return handle;
    }
    /// <summary>
    /// Allocates the length plus one byte so strcpy can write the terminator. The buffer pointer is
    /// stored in target even when allocation returns null, and the copy is skipped in that case, so
    /// users must check the stored pointer.
    /// </summary>
    internal static unsafe NXU.TiXmlBase.StringToBuffer* InitStringBuffer(NXU.TiXmlBase.StringToBuffer* target, NXU.TiXmlString* str) {
        sbyte* buffer = (sbyte*)@new(nwg(str) + 1ul);
        *(sbyte**)target = buffer;
        if (buffer != null) {
            strcpy(buffer, nzd(str));
        }
        return target;
    }
    /// <summary>
    /// Releases the buffer stored by InitStringBuffer. The pointer field in target is left as it
    /// was.
    /// </summary>
    internal static unsafe void DestroyStringBuffer(NXU.TiXmlBase.StringToBuffer* target) {
        delete((void*)*(sbyte**)target);
    }
    internal static unsafe void InitElementCopy(NXU.TiXmlElement* element, NXU.TiXmlElement* source) {
        rjs(element);
        rka(source, element);
    }
    /// <summary>
    /// Returns the raw attribute text from rjt. When i is given, it receives the atoi conversion,
    /// or 0 if the attribute is missing. For example, "42px" yields 42, and non-numeric text also
    /// yields 0, so a 0 alone does not show whether the attribute existed.
    /// </summary>
    internal static unsafe sbyte* GetAttribute(NXU.TiXmlElement* element, sbyte* name, int* i) {
        sbyte* value = rjt(element, name);
        if (i != null) {
            if (value != null) {
                *i = atoi(value);
            } else {
                *i = 0;
            }
        }
        return value;
    }
    /// <summary>
    /// Same as the int overload, but converts with atof. For example, "2.5" stores 2.5, and a
    /// missing attribute stores 0.
    /// </summary>
    internal static unsafe sbyte* GetAttribute(NXU.TiXmlElement* element, sbyte* name, double* d) {
        sbyte* value = rjt(element, name);
        if (d != null) {
            if (value != null) {
                *d = atof(value);
            } else {
                *d = 0d;
            }
        }
        return value;
    }
    /// <summary>
    /// rja prepares document as a node, then rkh receives copy as the source and document as the
    /// target.
    /// </summary>
    internal static unsafe void InitDocumentCopy(NXU.TiXmlDocument* document, NXU.TiXmlDocument* copy) {
        rja((NXU.TiXmlNode*)document);
        rkh(copy, document);
    }
    internal static unsafe void InitCommentCopy(NXU.TiXmlComment* comment, NXU.TiXmlComment* source) {
        rja((NXU.TiXmlNode*)comment);
        CopyCommentTo(source, comment);
    }
    /// <summary>
    /// riz is given the comment as source and target as destination, the same call CopyUnknownTo
    /// makes for unknown nodes.
    /// </summary>
    internal static unsafe void CopyCommentTo(NXU.TiXmlComment* comment, NXU.TiXmlComment* target) {
        riz((NXU.TiXmlNode*)comment, (NXU.TiXmlNode*)target);
    }
    internal static unsafe void InitDeclarationCopy(NXU.TiXmlDeclaration* declaration, NXU.TiXmlDeclaration* copy) {
        rja((NXU.TiXmlNode*)declaration);
        rlh(copy, declaration);
    }
    internal static unsafe void CopyUnknownTo(NXU.TiXmlUnknown* unknown, NXU.TiXmlUnknown* target) {
        riz((NXU.TiXmlNode*)unknown, (NXU.TiXmlNode*)target);
    }
    /// <summary>
    /// Handles make navigation chains tolerate missing nodes. result is always written: it holds
    /// the first child when one exists, and null when the handle is empty or the node has no
    /// children. The next call in a chain then simply yields another empty handle.
    /// </summary>
    internal static unsafe NXU.TiXmlHandle* FirstChild(NXU.TiXmlHandle* handle, NXU.TiXmlHandle* result) {
        NXU.TiXmlNode* node = *(NXU.TiXmlNode**)handle;
        if (node != null) {
            NXU.TiXmlNode* child = nzf(node);
            if (child != null) {
                InitHandle(result, child);
                return result;
            }
        }
        InitHandle(result, null);
        return result;
    }
    /// <summary>
    /// Same contract, but the first child is picked by tfg using value.
    /// </summary>
    internal static unsafe NXU.TiXmlHandle* FirstChild(NXU.TiXmlHandle* handle, NXU.TiXmlHandle* result, sbyte* value) {
        NXU.TiXmlNode* node = *(NXU.TiXmlNode**)handle;
        if (node != null) {
            NXU.TiXmlNode* child = tfg(node, value);
            if (child != null) {
                InitHandle(result, child);
                return result;
            }
        }
        InitHandle(result, null);
        return result;
    }
    /// <summary>
    /// Element-only variant, which picks the first child element with tfm.
    /// </summary>
    internal static unsafe NXU.TiXmlHandle* FirstChildElement(NXU.TiXmlHandle* handle, NXU.TiXmlHandle* result) {
        NXU.TiXmlNode* node = *(NXU.TiXmlNode**)handle;
        if (node != null) {
            NXU.TiXmlElement* child = tfm(node);
            if (child != null) {
                InitHandle(result, (NXU.TiXmlNode*)child);
                return result;
            }
        }
        InitHandle(result, null);
        return result;
    }
    internal static unsafe NXU.TiXmlHandle* FirstChildElement(NXU.TiXmlHandle* handle, NXU.TiXmlHandle* result, sbyte* value) {
        NXU.TiXmlNode* node = *(NXU.TiXmlNode**)handle;
        if (node != null) {
            NXU.TiXmlElement* child = tfn(node, value);
            if (child != null) {
                InitHandle(result, (NXU.TiXmlNode*)child);
                return result;
            }
        }
        InitHandle(result, null);
        return result;
    }
    /// <summary>
    /// Steps index times along siblings via nzg, starting from the first child, so index 0 is the
    /// first child and index 2 the third. If the children run out first, the result is empty. A
    /// negative index skips the loop and yields the first child.
    /// </summary>
    internal static unsafe NXU.TiXmlHandle* Child(NXU.TiXmlHandle* handle, NXU.TiXmlHandle* result, int index) {
        NXU.TiXmlNode* node = *(NXU.TiXmlNode**)handle;
        if (node != null) {
            NXU.TiXmlNode* child = nzf(node);
            for (int i = 0; child != null && i < index; i++) {
                child = nzg(child);
            }
            if (child != null) {
                InitHandle(result, child);
                return result;
            }
        }
        InitHandle(result, null);
        return result;
    }
    /// <summary>
    /// Same counting, but both the first pick (tfg) and each step (tfk) match value, so index
    /// counts only matching children.
    /// </summary>
    internal static unsafe NXU.TiXmlHandle* Child(NXU.TiXmlHandle* handle, NXU.TiXmlHandle* result, sbyte* value, int index) {
        NXU.TiXmlNode* node = *(NXU.TiXmlNode**)handle;
        if (node != null) {
            NXU.TiXmlNode* child = tfg(node, value);
            for (int i = 0; child != null && i < index; i++) {
                child = tfk(child, value);
            }
            if (child != null) {
                InitHandle(result, child);
                return result;
            }
        }
        InitHandle(result, null);
        return result;
    }
    /// <summary>
    /// Element-only counting, using tfm for the first pick and tfo for each step.
    /// </summary>
    internal static unsafe NXU.TiXmlHandle* ChildElement(NXU.TiXmlHandle* handle, NXU.TiXmlHandle* result, int index) {
        NXU.TiXmlNode* node = *(NXU.TiXmlNode**)handle;
        if (node != null) {
            NXU.TiXmlElement* child = tfm(node);
            for (int i = 0; child != null && i < index; i++) {
                child = tfo((NXU.TiXmlNode*)child);
            }
            if (child != null) {
                InitHandle(result, (NXU.TiXmlNode*)child);
                return result;
            }
        }
        InitHandle(result, null);
        return result;
    }
    /// <summary>
    /// Counts only elements matching value, using tfn for the first pick and tfp for each step.
    /// </summary>
    internal static unsafe NXU.TiXmlHandle* ChildElement(NXU.TiXmlHandle* handle, NXU.TiXmlHandle* result, sbyte* value, int index) {
        NXU.TiXmlNode* node = *(NXU.TiXmlNode**)handle;
        if (node != null) {
            NXU.TiXmlElement* child = tfn(node, value);
            for (int i = 0; child != null && i < index; i++) {
                child = tfp((NXU.TiXmlNode*)child, value);
            }
            if (child != null) {
                InitHandle(result, (NXU.TiXmlNode*)child);
                return result;
            }
        }
        InitHandle(result, null);
        return result;
    }
    /// <summary>
    /// Reports the global flag lzb.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsWhiteSpaceCondensed() {
        return lzb;
    }
    /// <summary>
    /// The cast to byte keeps isspace from receiving negative arguments for bytes above 127. 10 and
    /// 13 are also tested directly.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsWhiteSpace(sbyte c) {
        return isspace((byte)c) != 0 || c == 10 || c == 13;
    }
    /// <summary>
    /// Under UTF-8, only values below 128 go through tolower. Values of 128 and up, which in UTF-8
    /// occur only inside multi-byte sequences, are returned unchanged. Any other encoding sends
    /// every value to tolower.
    /// </summary>
    internal static int ToLower(int v, NXU.TiXmlEncoding encoding) {
        if (encoding == NXU.TiXmlEncoding.TIXML_ENCODING_UTF8) {
            if (v < 128) {
                return tolower(v);
            }
            return v;
        }
        return tolower(v);
    }
    /// <summary>
    /// Bytes of 127 and above are always reported as letters, and encoding is not consulted. For
    /// example, 200 gives 1 and 49 gives 0.
    /// </summary>
    internal static int IsAlpha(byte anyByte, NXU.TiXmlEncoding encoding) {
        if (anyByte < 127) {
            return isalpha(anyByte);
        }
        return 1;
    }
    /// <summary>
    /// Same rule as IsAlpha, with isalnum for bytes below 127.
    /// </summary>
    internal static int IsAlphaNum(byte anyByte, NXU.TiXmlEncoding encoding) {
        if (anyByte < 127) {
            return isalnum(anyByte);
        }
        return 1;
    }
    /// <summary>
    /// The cursor sits at the start of the parsing data, so a plain cast yields it.
    /// </summary>
    internal static unsafe NXU.TiXmlCursor* GetCursor(NXU.TiXmlParsingData* data) {
        return (NXU.TiXmlCursor*)data;
    }
    /// <summary>
    /// uint.MaxValue marks the DllMain reason as unset.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsDllMainReasonSet() {
        return __native_dllmain_reason != uint.MaxValue;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsProcessAttach() {
        return __native_dllmain_reason == 1u;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsProcessDetach() {
        return __native_dllmain_reason == 0u;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsVcclritReasonSet() {
        return __native_vcclrit_reason != uint.MaxValue;
    }
    /// <summary>
    /// True when no DllMain reason is recorded, when a vcclrit reason is set, or when the recorded
    /// reason is neither process attach nor detach. For example, reason 1 with no vcclrit reason
    /// gives false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsOutsideLoaderLock() {
        if (!IsDllMainReasonSet()) {
            return true;
        }
        if (IsVcclritReasonSet()) {
            return true;
        }
        return !IsProcessAttach() && !IsProcessDetach();
    }
    /// <summary>
    /// Returns 0 with no side effect; KeepAlive on a constant keeps no object alive.
    /// </summary>
    internal static unsafe int DoNothing(void* cookie) {
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }
    /// <summary>
    /// True at once when rni() holds and mla is false. Otherwise it is true only when rnj() holds,
    /// mld is false and native startup is still uninitialized. For example, rni() false, rnj()
    /// true, mld false and an uninitialized state gives true; the same inputs with any other state
    /// give false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsDefaultDomainInitializationNeeded() {
        if (!rni() || mla) {
            if (!rnj() || mld || __native_startup_state != __enative_startup_state.__uninitialized) {
                return false;
            }
        }
        return true;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsModuleInitialized() {
        return mlc;
    }
    /// <summary>
    /// Each Reset method returns one flag, counter or progress state to its starting value.
    /// </summary>
    internal static void ResetUnloadRegistration() {
        mky = 0;
    }
    internal static void ResetUnloadStarted() {
        mkw = 0;
    }
    internal static void ResetInitializedFlag() {
        mkn = false;
    }
    internal static void ResetVtableProgress() {
        mkl = aa.Progress.State.Uninitialized;
    }
    internal static void ResetNativeProgress() {
        mkt = aa.Progress.State.Uninitialized;
    }
    internal static void ResetProcessProgress() {
        mlb = aa.Progress.State.Uninitialized;
    }
    internal static void ResetPerAppDomainProgress() {
        mkq = aa.Progress.State.Uninitialized;
    }
    /// <summary>
    /// The message goes into support's handle before rnm runs, so a later GetHandleMessage on this
    /// support returns this text.
    /// </summary>
    internal static unsafe void InitializeDefaultAppDomain(aa.LanguageSupport* support) {
        SetHandleMessage((qy*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        rnm();
    }
    /// <summary>
    /// Wraps DomainUnload in an EventHandler and hands it to rqg. DomainUnload itself does nothing
    /// while mky is zero.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void RegisterUnloadHandler(aa.LanguageSupport* support) {
        SetHandleMessage((qy*)support, "The C++ module failed to load during registration for the unload events.\n");
        System.EventHandler handler = new System.EventHandler(DomainUnload);
        rqg(handler);
    }
    internal static void RunAppExitCallbacks() {
        _app_exit_callback();
    }
    /// <summary>
    /// Runs the exit callbacks, then clears mla and mld. When mlm is set, _cexit runs and native
    /// startup returns to uninitialized; mlm is then cleared so this step runs once.
    /// </summary>
    internal static unsafe int NativeExitCallback(void* cookie) {
        System.Diagnostics.Debug.Assert(System.AppDomain.CurrentDomain.IsDefaultAppDomain(), "This function must be called in the default domain");
        _exit_callback();
        mla = false;
        if (mlm) {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            mlm = false;
        }
        mld = false;
        return 0;
    }
    /// <summary>
    /// Runs only when mky is nonzero. Interlocked.Exchange lets exactly one caller move mkw from 0
    /// to 1, so repeated unload events run the body once. mle is incremented by Initialize and
    /// decremented here, and only the call that brings it to 0 also runs rod, after the app exit
    /// callbacks.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    internal static void DomainUnload(object source, System.EventArgs arguments) {
        if (mky != 0 && System.Threading.Interlocked.Exchange(ref mkw, 1) == 0) {
            bool lastDomain = System.Threading.Interlocked.Decrement(ref mle) == 0;
            RunAppExitCallbacks();
            if (lastDomain) {
                rod();
            }
        }
    }
    /// <summary>
    /// Decrements mle and runs the callbacks the same way DomainUnload does. Any exception raised
    /// during that work is passed to rqf together with innerException. The second catch covers
    /// thrown objects that are not System.Exception.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static unsafe void Cleanup(aa.LanguageSupport* support, System.Exception innerException) {
        try {
            bool lastDomain = System.Threading.Interlocked.Decrement(ref mle) == 0;
            RunAppExitCallbacks();
            if (lastDomain) {
                rod();
            }
        } catch (System.Exception exception) {
            rqf(innerException, exception);
        } catch {
            rqf(innerException, null);
        }
    }
    /// <summary>
    /// The message is set first, so the failure path below passes this text to rqd unless it has
    /// been replaced meanwhile.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void Initialize(aa.LanguageSupport* support) {
        bool counted = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try {
            SetHandleMessage((qy*)support, "The C++ module failed to load.\n");
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            // The increment sits in a finally block, which a thread abort cannot interrupt, so mle
            // and counted change together. The empty try exists only to create that finally.
            try {
            } finally {
                System.Threading.Interlocked.Increment(ref mle);
                counted = true;
            }
            roa(support);
        } catch (System.Exception exception) {
            // Cleanup runs only if mle was incremented, which keeps the count balanced. rqd then
            // receives the message currently stored in support along with the exception.
            if (counted) {
                Cleanup(support, exception);
            }
            rqd(GetHandleMessage((qy*)support), exception);
        } catch {
            if (counted) {
                Cleanup(support, null);
            }
            rqd(GetHandleMessage((qy*)support), (System.Exception)null);
        }
    }
    /// <summary>
    /// The handle allocated here must be released by DestroyLanguageSupport.
    /// </summary>
    internal static unsafe aa.LanguageSupport* InitLanguageSupport(aa.LanguageSupport* support) {
        AllocHandle((qy*)support);
        return support;
    }
    internal static unsafe void DestroyLanguageSupport(aa.LanguageSupport* support) {
        FreeHandle((qy*)support);
    }
    /// <summary>
    /// Allocates a GCHandle with a null target and stores its pointer value in slot's first field.
    /// SetHandleMessage and GetHandleMessage recover the handle from there, and FreeHandle releases
    /// it.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe qy* AllocHandle(qy* slot) {
        System.IntPtr handle = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(null));
        *(void**)slot = handle.ToPointer();
        return slot;
    }
    /// <summary>
    /// Frees the handle recorded in slot, then clears the field so the slot no longer holds the
    /// freed handle value.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeHandle(qy* slot) {
        System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(void**)slot));
        handle.Free();
        *(void**)slot = null;
    }
    /// <summary>
    /// Replaces the target of the existing handle; no new handle is allocated.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe qy* SetHandleMessage(qy* slot, string message) {
        System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(void**)slot));
        handle.Target = message;
        return slot;
    }
    /// <summary>
    /// The target is cast to string, so a null target gives null.
    /// </summary>
    internal static unsafe string GetHandleMessage(qy* slot) {
        System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(void**)slot));
        return (string)handle.Target;
    }
    /// <summary>
    /// The exception pointers' first field is the exception record, and that record's first int is
    /// the exception code. On a match with CppExceptionCode the process is terminated. Otherwise 0
    /// is returned, the value a Windows exception filter uses to continue the search.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static unsafe int TerminateOnCppException(_EXCEPTION_POINTERS* exceptionPointers) {
        const int CppExceptionCode = unchecked((int)0xE06D7363);
        EHExceptionRecord* record = *(EHExceptionRecord**)exceptionPointers;
        if (*(int*)record == CppExceptionCode) {
            terminate();
        }
        return 0;
    }
    /// <summary>
    /// Returns a boxed GCHandle rebuilt from mnh, or null when mnh is not set.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe System.ValueType GetCurrentHandle() {
        if (mnh != null) {
            return System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(mnh));
        }
        return null;
    }
    /// <summary>
    /// mnh is cleared before roq stores the new value.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void SetCurrentValue(object value) {
        mnh = null;
        roq(value);
    }
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool HasCurrentValue() {
        return ror() != null;
    }
    /// <summary>
    /// On first use, a fresh object is stored and mng is reset to 0. The first call therefore
    /// leaves mng at 1, and each later call adds 1.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static void IncrementUsage() {
        if (!HasCurrentValue()) {
            SetCurrentValue(new object());
            mng = 0;
        }
        mng = mng + 1;
    }
}
