using System.IO;
using System.Runtime.InteropServices;
using nflwcf.WKPortal;

internal partial class Module1 {
    /// <summary>
    /// Frees everything this query result owns and zeroes each pointer and count, so a second call
    /// on the same record does nothing. Each event entry is 3074 bytes. Its nested record starts 4
    /// bytes into the entry, so entry 2 is released at base + 6152 + 4.
    /// </summary>
    internal static unsafe void RELEASE_REG_CTECONSULTACT_RET_NFSNFEPS(tagREG_CTECONSULTACT_RET_NFSNFEPS* pReg) {
        byte* reg = (byte*)pReg;
        int num3;
        // The nested buffers of each event must be released before the array that holds them is
        // freed. Reversing this order would read freed memory.
        if (*(int*)(reg + 4260) != 0) {
            num3 = 0;
            if (0 < *(int*)(reg + 4256)) {
                int num = 0;
                do {
                    RELEASE_REG_EVENTOCT_INFEVENTO_NFSNFEPS((tagREG_EVENTOCT_INFEVENTO_NFSNFEPS*)(*(int*)(reg + 4260) + num + 4));
                    num3 = num3 + 1;
                    num = num + 3074;
                } while (num3 < *(int*)(reg + 4256));
            }
            // The pointer is cleared after freeing so a repeated release cannot free it twice.
            CoTaskMemFree((void*)(*(int*)(reg + 4260)));
            *(int*)(reg + 4260) = 0;
        }
        *(int*)(reg + 4256) = 0;
        int num4 = *(int*)(reg + 4244);
        if (num4 != 0) {
            CoTaskMemFree((void*)num4);
            *(int*)(reg + 4244) = 0;
        }
        *(int*)(reg + 4240) = 0;
        int num5 = *(int*)(reg + 4252);
        if (num5 != 0) {
            CoTaskMemFree((void*)num5);
            *(int*)(reg + 4252) = 0;
        }
        *(int*)(reg + 4248) = 0;
        int num6 = *(int*)(reg + 4268);
        if (num6 != 0) {
            CoTaskMemFree((void*)num6);
            *(int*)(reg + 4268) = 0;
        }
        *(int*)(reg + 4264) = 0;
        int num7 = *(int*)(reg + 4276);
        if (num7 != 0) {
            CoTaskMemFree((void*)num7);
            *(int*)(reg + 4276) = 0;
        }
        *(int*)(reg + 4272) = 0;
    }

    /// <summary>
    /// Releases the buffers of one invoice event. Each correction entry is 1312 bytes and owns one
    /// buffer, at entry offset 1308, with its length at 1304.
    /// </summary>
    internal static unsafe void RELEASE_REG_EVENTONF_INFEVENTO_NFSNFEPS(tagREG_EVENTONF_INFEVENTO_NFSNFEPS* pReg) {
        byte* reg = (byte*)pReg;
        byte* RegCCE;
        int num2;
        int num;
        int num3;
        int num4 = *(int*)(reg + 1524);
        if (num4 != 0) {
            CoTaskMemFree((void*)num4);
            *(int*)(reg + 1524) = 0;
        }
        *(int*)(reg + 1520) = 0;
        int num5 = *(int*)(reg + 1532);
        if (num5 != 0) {
            CoTaskMemFree((void*)num5);
            *(int*)(reg + 1532) = 0;
        }
        *(int*)(reg + 1528) = 0;
        // Each entry's own buffer must be freed before the entry array itself is freed.
        if (*(int*)(reg + 1540) != 0) {
            num3 = 0;
            if (0 < *(int*)(reg + 1536)) {
                num2 = 0;
                do {
                    RegCCE = (byte*)(num2 + *(int*)(reg + 1540));
                    num = *(int*)(RegCCE + 1308);
                    if (num != 0) {
                        CoTaskMemFree((void*)num);
                        *(int*)(RegCCE + 1308) = 0;
                    }
                    *(int*)(RegCCE + 1304) = 0;
                    num3 = num3 + 1;
                    num2 = num2 + 1312;
                } while (num3 < *(int*)(reg + 1536));
            }
            CoTaskMemFree((void*)(*(int*)(reg + 1540)));
            *(int*)(reg + 1540) = 0;
        }
        *(int*)(reg + 1536) = 0;
        if (*(int*)(reg + 1544) != 0) {
            CoTaskMemFree((void*)(*(int*)(reg + 1548)));
            *(int*)(reg + 1548) = 0;
        }
        *(int*)(reg + 1544) = 0;
    }

    /// <summary>
    /// Same pattern as the CT-e query release, but event entries here are 3982 bytes, again with
    /// the nested record 4 bytes in. Entry 1 is released at base + 3982 + 4.
    /// </summary>
    internal static unsafe void RELEASE_REG_NFECONSULTANF_RET_NFSNFEPS(tagREG_NFECONSULTANF_RET_NFSNFEPS* pReg) {
        byte* reg = (byte*)pReg;
        int num3;
        if (*(int*)(reg + 4564) != 0) {
            num3 = 0;
            if (0 < *(int*)(reg + 4560)) {
                int num = 0;
                do {
                    RELEASE_REG_EVENTONF_INFEVENTO_NFSNFEPS((tagREG_EVENTONF_INFEVENTO_NFSNFEPS*)(*(int*)(reg + 4564) + num + 4));
                    num3 = num3 + 1;
                    num = num + 3982;
                } while (num3 < *(int*)(reg + 4560));
            }
            CoTaskMemFree((void*)(*(int*)(reg + 4564)));
            *(int*)(reg + 4564) = 0;
        }
        *(int*)(reg + 4560) = 0;
        int num4 = *(int*)(reg + 4548);
        if (num4 != 0) {
            CoTaskMemFree((void*)num4);
            *(int*)(reg + 4548) = 0;
        }
        *(int*)(reg + 4544) = 0;
        int num5 = *(int*)(reg + 4556);
        if (num5 != 0) {
            CoTaskMemFree((void*)num5);
            *(int*)(reg + 4556) = 0;
        }
        *(int*)(reg + 4552) = 0;
        int num6 = *(int*)(reg + 4572);
        if (num6 != 0) {
            CoTaskMemFree((void*)num6);
            *(int*)(reg + 4572) = 0;
        }
        *(int*)(reg + 4568) = 0;
        int num7 = *(int*)(reg + 4580);
        if (num7 != 0) {
            CoTaskMemFree((void*)num7);
            *(int*)(reg + 4580) = 0;
        }
        *(int*)(reg + 4576) = 0;
    }

    /// <summary>
    /// Each of the four slots is a count followed by a pointer. A buffer is freed only when both
    /// its count and its pointer are nonzero.
    /// </summary>
    internal static unsafe void NFLNFE_FREE_ARRAY_WEBSERVICE(tagREG_MESTRE_ARRAY_WEBSERVICE_NFSNFEPS* pReg) {
        byte* reg = (byte*)pReg;
        if (*(int*)reg != 0) {
            int num = *(int*)(reg + 4);
            if (num != 0) {
                CoTaskMemFree((void*)num);
            }
        }
        if (*(int*)(reg + 8) != 0) {
            int num2 = *(int*)(reg + 12);
            if (num2 != 0) {
                CoTaskMemFree((void*)num2);
            }
        }
        if (*(int*)(reg + 16) != 0) {
            int num4 = *(int*)(reg + 20);
            if (num4 != 0) {
                CoTaskMemFree((void*)num4);
            }
        }
        if (*(int*)(reg + 24) != 0) {
            int num5 = *(int*)(reg + 28);
            if (num5 != 0) {
                CoTaskMemFree((void*)num5);
            }
        }
    }

    /// <summary>
    /// Appends one element and returns its index, which is the old count. With 3 elements, the
    /// array grows to 4 and the new element is copied into slot 3. A negative count is rejected
    /// before resizing.
    /// </summary>
    internal static unsafe int dyu(dx* c, ATL.u* newElement) {
        int num = *(int*)((byte*)c + 8);
        if (num < 0) {
            AfxThrowInvalidArgException();
        }
        dyx(c, num + 1, -1);
        // The copy happens after the resize because the resize may move the buffer. The data
        // pointer is re-read here for that reason.
        ewg((ATL.u*)(*(byte**)((byte*)c + 4) + num * 4), newElement);
        return num;
    }

    internal static unsafe int CreateDirectory(sbyte* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes) {
        return CreateDirectoryA(lpPathName, lpSecurityAttributes);
    }

    /// <summary>
    /// Destroys every element, frees the buffer, then resets both size and capacity. An array with
    /// no buffer only gets its counters reset.
    /// </summary>
    internal static unsafe void dyv(dx* c) {
        byte* data = *(byte**)((byte*)c + 4);
        if (data != null) {
            int num = 0;
            if (0 < *(int*)((byte*)c + 8)) {
                do {
                    ewm((ATL.u*)(data + num * 4));
                    num = num + 1;
                } while (num < *(int*)((byte*)c + 8));
            }
            ewe(data);
            *(int*)((byte*)c + 4) = 0;
        }
        *(int*)((byte*)c + 12) = 0;
        *(int*)((byte*)c + 8) = 0;
    }

    /// <summary>
    /// The archive flag bit selects the direction. When the bit is clear, the count is written.
    /// When it is set, the count is read and the array is resized to hold it before the elements
    /// are transferred.
    /// </summary>
    internal static unsafe void dyy(dx* c, CArchive* e) {
        if ((*(int*)((byte*)e + 24) & 1) == 0) {
            ewk(e, (uint)(*(int*)((byte*)c + 8)));
        } else {
            uint num = ewj(e);
            dyx(c, (int)num, -1);
        }
        eyd(e, *(ATL.u**)((byte*)c + 4), *(int*)((byte*)c + 8));
    }

    internal static unsafe int dzd(CGeradorRel* c) {
        return 0;
    }

    internal static unsafe int dze(CGeradorRel* c) {
        return 0;
    }

    internal static unsafe int dzf(CGeradorRel* c) {
        return *(int*)((byte*)c + 28);
    }

    internal static unsafe int dzg(CGeradorRel* c) {
        return *(int*)((byte*)c + 32);
    }

    /// <summary>
    /// Writes the value into the layout field once for each occurrence the layout reports for this
    /// code. A count of zero or less writes nothing.
    /// </summary>
    internal static unsafe void dzi(CGeradorRel* c, CWKDFCLay* layout, short iCodigo, sbyte* pPeloValor) {
        int num, num2 = ezh(layout, (ushort)iCodigo);
        if (0 < num2) {
            num = num2;
            do {
                ezg(layout, (ushort)iCodigo, pPeloValor);
                num--;
            } while (num != 0);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool eae(ATL.u* str1, sbyte* psz2) {
        return eyj(str1, psz2) == 0;
    }

    internal static unsafe CWKDmaUSHORT* eaf(CWKDmaUSHORT* c) {
        *(short*)c = 0;
        return c;
    }

    /// <summary>
    /// Unpacks the report record into its parts by fixed offsets, so these offsets must match the
    /// native record layout.
    /// </summary>
    internal static unsafe void eag(CGeradorRelCCe* c, tagREG_GERADANFE_NFSNFEPS* RegGeraDANFE) {
        byte* reg = (byte*)RegGeraDANFE;
        eag(c, (tagREG_GERADANFE_NFE_NFSNFEPS*)RegGeraDANFE, (tagREG_EVENTONF_PROCEVENTONFE_NFSNFEPS*)(reg + 40), (sbyte*)(reg + 4052), (sbyte*)(reg + 4352), (sbyte*)(reg + 4952), *(int*)(reg + 4028), *(int*)(reg + 4022), *(int*)(reg + 4032), *(int*)(reg + 4036));
    }

    /// <summary>
    /// Copies the correction-letter strings into layout fields. The string slots are 4 bytes apart
    /// from offset 36, and codes 1–12, 100–112, 150–158, 200–216 and 250–262 map to them in order.
    /// A new field must keep code and offset paired.
    /// </summary>
    internal static unsafe void eal(CGeradorRelCCe* c, CWKDFCLay* layout) {
        CGeradorRel* rel = (CGeradorRel*)c;
        byte* b = (byte*)c;
        dzi(rel, layout, 1, ewz((ATL.bm*)(b + 36)));
        dzi(rel, layout, 2, ewz((ATL.bm*)(b + 40)));
        dzi(rel, layout, 3, ewz((ATL.bm*)(b + 44)));
        dzi(rel, layout, 4, ewz((ATL.bm*)(b + 48)));
        dzi(rel, layout, 5, ewz((ATL.bm*)(b + 52)));
        dzi(rel, layout, 6, ewz((ATL.bm*)(b + 56)));
        dzi(rel, layout, 7, ewz((ATL.bm*)(b + 60)));
        dzi(rel, layout, 8, ewz((ATL.bm*)(b + 64)));
        dzi(rel, layout, 9, ewz((ATL.bm*)(b + 68)));
        dzi(rel, layout, 10, ewz((ATL.bm*)(b + 72)));
        dzi(rel, layout, 11, ewz((ATL.bm*)(b + 76)));
        dzi(rel, layout, 12, ewz((ATL.bm*)(b + 80)));
        dzi(rel, layout, 100, ewz((ATL.bm*)(b + 84)));
        dzi(rel, layout, 101, ewz((ATL.bm*)(b + 88)));
        dzi(rel, layout, 102, ewz((ATL.bm*)(b + 92)));
        dzi(rel, layout, 103, ewz((ATL.bm*)(b + 96)));
        dzi(rel, layout, 104, ewz((ATL.bm*)(b + 100)));
        dzi(rel, layout, 105, ewz((ATL.bm*)(b + 104)));
        dzi(rel, layout, 106, ewz((ATL.bm*)(b + 108)));
        dzi(rel, layout, 107, ewz((ATL.bm*)(b + 112)));
        dzi(rel, layout, 108, ewz((ATL.bm*)(b + 116)));
        dzi(rel, layout, 109, ewz((ATL.bm*)(b + 120)));
        dzi(rel, layout, 110, ewz((ATL.bm*)(b + 124)));
        dzi(rel, layout, 111, ewz((ATL.bm*)(b + 128)));
        dzi(rel, layout, 112, ewz((ATL.bm*)(b + 132)));
        dzi(rel, layout, 150, ewz((ATL.bm*)(b + 136)));
        dzi(rel, layout, 151, ewz((ATL.bm*)(b + 140)));
        dzi(rel, layout, 152, ewz((ATL.bm*)(b + 144)));
        dzi(rel, layout, 153, ewz((ATL.bm*)(b + 148)));
        dzi(rel, layout, 154, ewz((ATL.bm*)(b + 152)));
        dzi(rel, layout, 155, ewz((ATL.bm*)(b + 156)));
        dzi(rel, layout, 156, ewz((ATL.bm*)(b + 160)));
        dzi(rel, layout, 157, ewz((ATL.bm*)(b + 164)));
        dzi(rel, layout, 158, ewz((ATL.bm*)(b + 168)));
        dzi(rel, layout, 200, ewz((ATL.bm*)(b + 172)));
        dzi(rel, layout, 201, ewz((ATL.bm*)(b + 176)));
        dzi(rel, layout, 202, ewz((ATL.bm*)(b + 180)));
        dzi(rel, layout, 203, ewz((ATL.bm*)(b + 184)));
        dzi(rel, layout, 204, ewz((ATL.bm*)(b + 188)));
        dzi(rel, layout, 205, ewz((ATL.bm*)(b + 192)));
        dzi(rel, layout, 206, ewz((ATL.bm*)(b + 196)));
        dzi(rel, layout, 207, ewz((ATL.bm*)(b + 200)));
        dzi(rel, layout, 208, ewz((ATL.bm*)(b + 204)));
        dzi(rel, layout, 209, ewz((ATL.bm*)(b + 208)));
        dzi(rel, layout, 210, ewz((ATL.bm*)(b + 212)));
        dzi(rel, layout, 211, ewz((ATL.bm*)(b + 216)));
        dzi(rel, layout, 212, ewz((ATL.bm*)(b + 220)));
        dzi(rel, layout, 213, ewz((ATL.bm*)(b + 224)));
        dzi(rel, layout, 214, ewz((ATL.bm*)(b + 228)));
        dzi(rel, layout, 215, ewz((ATL.bm*)(b + 232)));
        dzi(rel, layout, 216, ewz((ATL.bm*)(b + 236)));
        dzi(rel, layout, 250, ewz((ATL.bm*)(b + 240)));
        dzi(rel, layout, 251, ewz((ATL.bm*)(b + 244)));
        dzi(rel, layout, 252, ewz((ATL.bm*)(b + 248)));
        dzi(rel, layout, 253, ewz((ATL.bm*)(b + 252)));
        dzi(rel, layout, 254, ewz((ATL.bm*)(b + 256)));
        dzi(rel, layout, 255, ewz((ATL.bm*)(b + 260)));
        dzi(rel, layout, 256, ewz((ATL.bm*)(b + 264)));
        dzi(rel, layout, 257, ewz((ATL.bm*)(b + 268)));
        dzi(rel, layout, 258, ewz((ATL.bm*)(b + 272)));
        dzi(rel, layout, 259, ewz((ATL.bm*)(b + 276)));
        dzi(rel, layout, 260, ewz((ATL.bm*)(b + 280)));
        dzi(rel, layout, 261, ewz((ATL.bm*)(b + 284)));
        dzi(rel, layout, 262, ewz((ATL.bm*)(b + 288)));
    }

    internal static unsafe void ean(CGeradorRelDANFECampoItem* c) {
        ewm((ATL.u*)((byte*)c + 4));
    }

    /// <summary>
    /// Returns '1' (49) if any character lies between '1' and '9', otherwise '2' (50). "000" and an
    /// empty string both give '2'. "0050" gives '1'.
    /// </summary>
    internal static unsafe sbyte eba(CGeradorRelDANFE* c, ATL.u* sValor) {
        if (0 < ewy((ATL.bm*)sValor)) {
            int num = 0;
            do {
                if (exb((ATL.bm*)sValor, num) >= 49 && exb((ATL.bm*)sValor, num) <= 57) {
                    return 49;
                }
                num++;
            } while (num < ewy((ATL.bm*)sValor));
        }
        return 50;
    }

    /// <summary>
    /// Items are 8 bytes each, and the string destroyed lies at offset 4 of each item.
    /// </summary>
    internal static unsafe void ebm(fx* c) {
        byte* items = *(byte**)((byte*)c + 4);
        if (items != null) {
            int num = 0;
            if (0 < *(int*)((byte*)c + 8)) {
                do {
                    ewm((ATL.u*)(items + num * 8 + 4));
                    num++;
                } while (num < *(int*)((byte*)c + 8));
            }
            ewe(items);
            *(int*)((byte*)c + 4) = 0;
        }
        *(int*)((byte*)c + 12) = 0;
        *(int*)((byte*)c + 8) = 0;
    }

    /// <summary>
    /// Index must be in [0, count). Out of range throws, and the null return is never reached in
    /// normal flow.
    /// </summary>
    internal static unsafe CGeradorRelDANFECampoItem* ebn(fx* c, int nIndex) {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)c + 8)) {
            return (CGeradorRelDANFECampoItem*)(*(byte**)((byte*)c + 4) + nIndex * 8);
        }
        AfxThrowInvalidArgException();
        return null;
    }

    internal static unsafe void ebp(fx* c, CArchive* e) {
        if ((*(int*)((byte*)e + 24) & 1) == 0) {
            ewk(e, (uint)(*(int*)((byte*)c + 8)));
        } else {
            uint num = ewj(e);
            ebr(c, (int)num, -1);
        }
        ebs(e, *(CGeradorRelDANFECampoItem**)((byte*)c + 4), *(int*)((byte*)c + 8));
    }

    /// <summary>
    /// Moves elements in chunks so the byte count for one call stays below 2^31. 268435455 items ×
    /// 8 bytes = 2147483640 bytes.
    /// </summary>
    internal static unsafe void ebs(CArchive* ar, CGeradorRelDANFECampoItem* pElements, int nCount) {
        // A null buffer is allowed only when the count is zero.
        if (nCount != 0 && pElements == null) {
            AfxThrowInvalidArgException();
        }
        uint remaining = (uint)nCount;
        byte* ptr = (byte*)pElements;
        if ((*(int*)((byte*)ar + 24) & 1) == 0) {
            while (remaining > 0u) {
                uint chunk = remaining < 268435455u ? remaining : 268435455u;
                ewh(ar, ptr, chunk * 8u);
                remaining -= chunk;
                ptr += chunk * 8u;
            }
        } else {
            while (remaining > 0u) {
                uint chunk = remaining < 268435455u ? remaining : 268435455u;
                uint bytes = chunk * 8u;
                // A short read means the archive ended early. An archive exception is raised
                // rather than leaving the elements partly filled.
                if (ewi(ar, ptr, bytes) != bytes) {
                    AfxThrowArchiveException(CArchiveException.endOfFile, 0);
                    break;
                }
                remaining -= chunk;
                ptr += bytes;
            }
        }
    }

    internal static unsafe void delete(void* c, void* e) {
    }

    internal static unsafe void ebt(void* p) {
        delete(p);
    }

    /// <summary>
    /// A negative result from the first call triggers the second call before the result is passed
    /// back unchanged.
    /// </summary>
    internal static unsafe int ebx(CGerenciadorConexoesNFSe* c) {
        int num = eca(c);
        if (num < 0) {
            ebz(c);
        }
        return num;
    }

    internal static unsafe int eby(CGerenciadorConexoesNFSe* c) {
        return 0;
    }

    internal static unsafe int ecg(CGerenciadorNFSe* c) {
        return 0;
    }

    /// <summary>
    /// The connection is looked up by the municipality code held in this manager.
    /// </summary>
    internal static unsafe CConexaoNFSe* ech(CGerenciadorNFSe* c) {
        return ecb((CGerenciadorConexoesNFSe*)((byte*)c + 80), (CCodigoMunicipioIBGE.CodigoMunicipioIBGE)(*(int*)((byte*)c + 76)));
    }

    internal static unsafe void ecv(gc* c, CCodigoMunicipioIBGE.CodigoMunicipioIBGE key, CConexaoNFSe* newValue) {
        *(CConexaoNFSe**)edb(c, key) = newValue;
    }

    /// <summary>
    /// Same chunking with 4-byte elements: 536870911 × 4 = 2147483644 bytes per call at most.
    /// </summary>
    internal static unsafe void edd(CArchive* ar, CCodigoMunicipioIBGE.CodigoMunicipioIBGE* pElements, int nCount) {
        if (nCount != 0 && pElements == null) {
            AfxThrowInvalidArgException();
        }
        uint remaining = (uint)nCount;
        byte* ptr = (byte*)pElements;
        if ((*(int*)((byte*)ar + 24) & 1) == 0) {
            while (remaining > 0u) {
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                ewh(ar, ptr, chunk * 4u);
                remaining -= chunk;
                ptr += chunk * 4u;
            }
        } else {
            while (remaining > 0u) {
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                uint bytes = chunk * 4u;
                if (ewi(ar, ptr, bytes) != bytes) {
                    AfxThrowArchiveException(CArchiveException.endOfFile, 0);
                    break;
                }
                remaining -= chunk;
                ptr += bytes;
            }
        }
    }

    /// <summary>
    /// Pointers are stored as raw 4-byte values. 536870911 per chunk keeps each call below 2^31
    /// bytes.
    /// </summary>
    internal static unsafe void ede(CArchive* ar, CConexaoNFSe** pElements, int nCount) {
        if (nCount != 0 && pElements == null) {
            AfxThrowInvalidArgException();
        }
        uint remaining = (uint)nCount;
        byte* ptr = (byte*)pElements;
        if ((*(int*)((byte*)ar + 24) & 1) == 0) {
            while (remaining > 0u) {
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                ewh(ar, ptr, chunk * 4u);
                remaining -= chunk;
                ptr += chunk * 4u;
            }
        } else {
            while (remaining > 0u) {
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                uint bytes = chunk * 4u;
                if (ewi(ar, ptr, bytes) != bytes) {
                    AfxThrowArchiveException(CArchiveException.endOfFile, 0);
                    break;
                }
                remaining -= chunk;
                ptr += bytes;
            }
        }
    }

    internal static unsafe int edr(CNFECertificados* c) {
        eea(c, (gl*)((byte*)c + 24));
        eeb(c, (gm*)((byte*)c + 52));
        return 0;
    }

    /// <summary>
    /// Certificate records are 512 bytes. 4194303 × 512 = 2147483136 bytes per chunk at most.
    /// </summary>
    internal static unsafe void eei(CArchive* ar, tagREG_DF_CERTIFICADO_INFOPS* pElements, int nCount) {
        if (nCount != 0 && pElements == null) {
            AfxThrowInvalidArgException();
        }
        uint remaining = (uint)nCount;
        byte* ptr = (byte*)pElements;
        if ((*(int*)((byte*)ar + 24) & 1) == 0) {
            while (remaining > 0u) {
                uint chunk = remaining < 4194303u ? remaining : 4194303u;
                ewh(ar, ptr, chunk * 512u);
                remaining -= chunk;
                ptr += chunk * 512u;
            }
        } else {
            while (remaining > 0u) {
                uint chunk = remaining < 4194303u ? remaining : 4194303u;
                uint bytes = chunk * 512u;
                if (ewi(ar, ptr, bytes) != bytes) {
                    AfxThrowArchiveException(CArchiveException.endOfFile, 0);
                    break;
                }
                remaining -= chunk;
                ptr += bytes;
            }
        }
    }

    internal static unsafe void een(v.CAssoc* c) {
        ewm((ATL.u*)c);
    }

    /// <summary>
    /// 2-byte elements. 1073741823 × 2 = 2147483646 bytes per chunk at most.
    /// </summary>
    internal static unsafe void ees(CArchive* ar, ushort* pElements, int nCount) {
        if (nCount != 0 && pElements == null) {
            AfxThrowInvalidArgException();
        }
        uint remaining = (uint)nCount;
        byte* ptr = (byte*)pElements;
        if ((*(int*)((byte*)ar + 24) & 1) == 0) {
            while (remaining > 0u) {
                uint chunk = remaining < 1073741823u ? remaining : 1073741823u;
                ewh(ar, ptr, chunk * 2u);
                remaining -= chunk;
                ptr += chunk * 2u;
            }
        } else {
            while (remaining > 0u) {
                uint chunk = remaining < 1073741823u ? remaining : 1073741823u;
                uint bytes = chunk * 2u;
                if (ewi(ar, ptr, bytes) != bytes) {
                    AfxThrowArchiveException(CArchiveException.endOfFile, 0);
                    break;
                }
                remaining -= chunk;
                ptr += bytes;
            }
        }
    }

    internal static unsafe char* eet(ATL.CComBSTR* c) {
        return *(char**)c;
    }

    internal static unsafe void eeu(ATL.CComBSTR* c) {
        SysFreeString(*(char**)c);
    }

    /// <summary>
    /// A null source leaves the BSTR null without error. A failed conversion reports E_OUTOFMEMORY
    /// through the error handler.
    /// </summary>
    internal static unsafe ATL.CComBSTR* eew(ATL.CComBSTR* c, sbyte* pSrc) {
        if (pSrc != null) {
            char* num = A2WBSTR(pSrc, -1);
            *(char**)c = num;
            if (num != null) {
                return c;
            }
            chv(-2147024882);
        }
        *(char**)c = null;
        return c;
    }

    /// <summary>
    /// Removes the pending-storage marker from the directory text at offset 1200. File.Delete does
    /// not throw when the file is absent.
    /// </summary>
    internal static unsafe void eex(CNFeWKBase* c, tagREG_NFE_DIRETORIOS_NFSNFEPS* RegDiretoriosNFe) {
        string sArq2 = "armazenar.dat";
        File.Delete(Path.Combine(new string((sbyte*)RegDiretoriosNFe + 1200), sArq2));
    }

    /// <summary>
    /// True only when the marker file exists in that same directory. It must use the same name and
    /// path as the delete above.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool eey(CNFeWKBase* c, tagREG_NFE_DIRETORIOS_NFSNFEPS* RegDiretoriosNFe) {
        string sArq2 = "armazenar.dat";
        return File.Exists(Path.Combine(new string((sbyte*)RegDiretoriosNFe + 1200), sArq2));
    }

    /// <summary>
    /// Always reports a 5000 interval and success.
    /// </summary>
    internal static unsafe int efj(CWKPortalArmazenamento* c, int* iIntervalo) {
        *iIntervalo = 5000;
        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool efl(CWKPortalArmazenamento* c) {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool efm(CWKPortalArmazenamento* c) {
        return false;
    }

    internal static unsafe uint efn(CWKPortalArmazenamento* c) {
        return 15u;
    }

    /// <summary>
    /// Portal codes 1–9 get fixed messages. Any other value falls back to a generic text that
    /// includes the raw value.
    /// </summary>
    internal static unsafe string efp(CWKPortalArmazenamento* c, ResultadoGuardaNFe Erro) {
        return (int)Erro switch {
            1 => "Ok",
            2 => "Login inválido",
            3 => "XML inválido",
            4 => "Já recebido",
            5 => "Nota original inexistente",
            6 => "Erro ao acessar o Banco de Dados",
            7 => "Erro ao gravar arquivo no Portal",
            8 => "Tipo de ambiente do xml invalido ao enviar para o portal",
            9 => "Login inválido para o CNPJ emissor",
            _ => string.Format("Erro desconhecido: {0}", Erro),
        };
    }

    internal static unsafe ATL.gp* efq(ATL.gq* c) {
        return *(ATL.gp**)c;
    }

    internal static unsafe ATL.gy* efs(ATL.gy* c) {
        *(int*)c = 0;
        return c;
    }

    internal static unsafe ATL.cv* eft(ATL.hb* c) {
        return *(ATL.cv**)c;
    }

    internal static unsafe ATL.gz* efw(ATL.gz* c) {
        *(int*)c = 0;
        return c;
    }

    internal static unsafe ATL.hd* efx(ATL.hc* c) {
        return *(ATL.hd**)c;
    }

    internal static unsafe ATL.ha* efz(ATL.ha* c) {
        *(int*)c = 0;
        return c;
    }

    internal static unsafe ATL.ct* ega(ATL.he* c) {
        return *(ATL.ct**)c;
    }

    /// <summary>
    /// Returns 1 when the count is zero, else 0.
    /// </summary>
    internal static unsafe int egd(ed* c) {
        return (*(int*)((byte*)c + 8) == 0) ? 1 : 0;
    }

    /// <summary>
    /// Index must be in [0, count). Elements are single bytes, so the address is base + index.
    /// </summary>
    internal static unsafe byte* ege(ed* c, int nIndex) {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)c + 8)) {
            return *(byte**)((byte*)c + 4) + nIndex;
        }
        AfxThrowInvalidArgException();
        return null;
    }

    internal static unsafe int egg(hf* c) {
        return *(int*)((byte*)c + 8);
    }

    /// <summary>
    /// Index must be in [0, count). Pointer arithmetic on int* steps 4 bytes per index.
    /// </summary>
    internal static unsafe int* egi(hf* c, int nIndex) {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)c + 8)) {
            return *(int**)((byte*)c + 4) + nIndex;
        }
        AfxThrowInvalidArgException();
        return null;
    }

    internal static unsafe int* egj(hf* c) {
        return *(int**)((byte*)c + 4);
    }
}
