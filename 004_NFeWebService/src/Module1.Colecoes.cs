/*
 * Releases, serializes and indexes native records and MFC-style arrays by reading them at fixed
 * byte offsets. Buffer pointers are stored as 32-bit ints and freed with CoTaskMemFree. The
 * RELEASE_ routines walk nested records: the CT-e and NF-e query releases free each event in their
 * arrays, then the array block, then their own buffers, and they zero each pointer they free. The
 * array helpers share one layout, with the data pointer at +4 and the element count at +8. Their
 * Serializar methods choose storing or loading from bit 0 of the int at archive +24, then pass the
 * elements to a chunked raw-byte SerializarElementos. The rest are small accessors: report field
 * filling, connection lookup, BSTR wrapping, a marker file for storage requests, and fixed portal
 * settings.
 */
using System.IO;
using System.Runtime.InteropServices;
using nflwcf.WKPortal;

internal partial class Module1 {
    /// <summary>
    /// Releases a record that owns a counted array and four further buffers. The array pointer sits
    /// at +4260 and its count at +4256. Elements are 3074 bytes apart, and the event part released
    /// for each one starts 4 bytes into the element, so element 2 is handled at base + 2*3074 + 4 =
    /// base + 6152. Each pointer is zeroed after freeing and its paired int is cleared, so a second
    /// call finds nothing left to free.
    /// </summary>
    internal static unsafe void RELEASE_REG_CTECONSULTACT_RET_NFSNFEPS(tagREG_CTECONSULTACT_RET_NFSNFEPS* pReg) {
        byte* reg = (byte*)pReg;
        int num3;
        if (*(int*)(reg + 4260) != 0) {
            num3 = 0;
            if (0 < *(int*)(reg + 4256)) {
                int num = 0;
                do {
                    // The element address is built from the array pointer, re-read on each pass,
                    // plus num, which advances by the element size rather than by an index.
                    RELEASE_REG_EVENTOCT_INFEVENTO_NFSNFEPS((tagREG_EVENTOCT_INFEVENTO_NFSNFEPS*)(*(int*)(reg + 4260) + num + 4));
                    num3 = num3 + 1;
                    num = num + 3074;
                } while (num3 < *(int*)(reg + 4256));
            }
            // The array block is freed only after every element has released its own buffers,
            // because those pointers live inside the block.
            CoTaskMemFree((void*)(*(int*)(reg + 4260)));
            *(int*)(reg + 4260) = 0;
        }
        *(int*)(reg + 4256) = 0;
        // The remaining four buffers all follow one pattern. The pointer at the higher offset is
        // freed when it is non-zero, then the int 4 bytes below it is zeroed whether or not
        // anything was freed.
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
    /// Releases one NF-e event record. It owns two plain buffers at +1524 and +1532, an inline
    /// array at +1540 with its count at +1536, and a final buffer at +1548 guarded by the int at
    /// +1544. Array elements are 1312 bytes apart, and each owns one buffer at +1308 with a
    /// companion int at +1304; these are freed here directly.
    /// RELEASE_REG_NFECONSULTANF_RET_NFSNFEPS calls this once per event in its own array.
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
        if (*(int*)(reg + 1540) != 0) {
            num3 = 0;
            if (0 < *(int*)(reg + 1536)) {
                num2 = 0;
                do {
                    // RegCCE is the start of element num3. For the third element (num3 = 2), num2
                    // is 2624, so the buffer pointer is read at array + 2624 + 1308.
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
        // This buffer is freed according to the int at +1544, not the pointer's own value, and
        // +1544 is then reset to zero.
        if (*(int*)(reg + 1544) != 0) {
            CoTaskMemFree((void*)(*(int*)(reg + 1548)));
            *(int*)(reg + 1548) = 0;
        }
        *(int*)(reg + 1544) = 0;
    }

    /// <summary>
    /// Releases an NF-e query result with the same shape as the CT-e release. It frees an event
    /// array at +4564 (count at +4560), then four buffer pointers at +4548, +4556, +4572 and +4580,
    /// clearing the int 4 bytes below each. Events are 3982 bytes apart. Each one, starting 4 bytes
    /// in, is passed to RELEASE_REG_EVENTONF_INFEVENTO_NFSNFEPS before the block is freed.
    /// </summary>
    internal static unsafe void RELEASE_REG_NFECONSULTANF_RET_NFSNFEPS(tagREG_NFECONSULTANF_RET_NFSNFEPS* pReg) {
        byte* reg = (byte*)pReg;
        int num3;
        if (*(int*)(reg + 4564) != 0) {
            num3 = 0;
            if (0 < *(int*)(reg + 4560)) {
                int num = 0;
                do {
                    // For the second event (num3 = 1), num is 3982, so the event record released
                    // begins at array + 3986.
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
    /// Frees up to four buffers described by (leading int, pointer) pairs at +0/+4, +8/+12, +16/+20
    /// and +24/+28. A buffer is freed only when both its leading int and its pointer are non-zero.
    /// A zero leading int skips the pair even when a pointer is present.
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
    /// Appends a copy of newElement to a string array and returns the new element's index. With a
    /// count of 3, the array is resized to 4, slot 3 (byte 12 in 4-byte slots) is assigned, and 3
    /// is returned. A negative count raises the invalid-argument exception before any resize.
    /// </summary>
    internal static unsafe int Adicionar(CArrayCString* c, ATL.CString* newElement) {
        int num = *(int*)((byte*)c + 8);
        if (num < 0) {
            AfxThrowInvalidArgException();
        }
        DefinirTamanho(c, num + 1, -1);
        // The data pointer is read only after DefinirTamanho, so the assignment targets whatever
        // buffer the resize leaves in place.
        Atribuir((ATL.CString*)(*(byte**)((byte*)c + 4) + num * 4), newElement);
        return num;
    }

    /// <summary>
    /// Forwards to the ANSI CreateDirectoryA, so lpPathName is a narrow, null-terminated string and
    /// the Win32 BOOL result is returned unchanged.
    /// </summary>
    internal static unsafe int CreateDirectory(sbyte* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes) {
        return CreateDirectoryA(lpPathName, lpSecurityAttributes);
    }

    /// <summary>
    /// Empties a string array. Each of the count elements is destroyed in order, the buffer is
    /// freed and its pointer zeroed, then the ints at +12 and +8 are zeroed. When the data pointer
    /// is already null, the loop and free are skipped but both ints are still cleared, so the array
    /// ends up empty either way.
    /// </summary>
    internal static unsafe void RemoverTodos(CArrayCString* c) {
        byte* data = *(byte**)((byte*)c + 4);
        if (data != null) {
            int num = 0;
            if (0 < *(int*)((byte*)c + 8)) {
                do {
                    DestruirCString((ATL.CString*)(data + num * 4));
                    num = num + 1;
                } while (num < *(int*)((byte*)c + 8));
            }
            LiberarMemoria(data);
            *(int*)((byte*)c + 4) = 0;
        }
        *(int*)((byte*)c + 12) = 0;
        *(int*)((byte*)c + 8) = 0;
    }

    /// <summary>
    /// Writes or reads a string array through an archive. When bit 0 of the int at archive +24 is
    /// clear, the array is being stored, so the count is written first. When it is set, the array
    /// is being loaded, so the count is read and the array resized to it. The data pointer and
    /// count are read after this branch, so on load they reflect the resized array.
    /// </summary>
    internal static unsafe void Serializar(CArrayCString* c, CArchive* e) {
        if ((*(int*)((byte*)e + 24) & 1) == 0) {
            EscreverContagem(e, (uint)(*(int*)((byte*)c + 8)));
        } else {
            uint num = LerContagem(e);
            DefinirTamanho(c, (int)num, -1);
        }
        SerializarElementos(e, *(ATL.CString**)((byte*)c + 4), *(int*)((byte*)c + 8));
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
    /// Fills every occurrence of field iCodigo in the layout with the same value.
    /// ObterQuantidadeCampo says how many instances of the code exist. With 3, the layout's
    /// PreencherCampo runs three times with the same code and text; with 0 or a negative count, no
    /// call is made.
    /// </summary>
    internal static unsafe void PreencherCampo(CGeradorRel* c, CWKDFCLay* layout, short iCodigo, sbyte* pPeloValor) {
        int num, num2 = ObterQuantidadeCampo(layout, (ushort)iCodigo);
        if (0 < num2) {
            num = num2;
            do {
                PreencherCampo(layout, (ushort)iCodigo, pPeloValor);
                num--;
            } while (num != 0);
        }
    }

    /// <summary>
    /// True only when Comparar returns exactly zero for the CString and the null-terminated narrow
    /// string.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EhIgual(ATL.CString* str1, sbyte* psz2) {
        return Comparar(str1, psz2) == 0;
    }

    /// <summary>
    /// Initialises the structure by zeroing its first 16-bit value and returns the same pointer, so
    /// it can be used as a constructor result.
    /// </summary>
    internal static unsafe CWKDmaUSHORT* ConstruirCWKDmaUSHORT(CWKDmaUSHORT* c) {
        *(short*)c = 0;
        return c;
    }

    /// <summary>
    /// Unpacks a DANFE generation record and forwards its parts, in this argument order, to the
    /// detailed GerarRelatorio overload. These are the record itself under the NF-e type, the event
    /// at +40, three text fields at +4052, +4352 and +4952, and four ints read from +4028, +4022,
    /// +4032 and +4036.
    /// </summary>
    internal static unsafe void GerarRelatorio(CGeradorRelCCe* c, tagREG_GERADANFE_NFSNFEPS* RegGeraDANFE) {
        byte* reg = (byte*)RegGeraDANFE;
        GerarRelatorio(c, (tagREG_GERADANFE_NFE_NFSNFEPS*)RegGeraDANFE, (tagREG_EVENTONF_PROCEVENTONFE_NFSNFEPS*)(reg + 40), (sbyte*)(reg + 4052), (sbyte*)(reg + 4352), (sbyte*)(reg + 4952), *(int*)(reg + 4028), *(int*)(reg + 4022), *(int*)(reg + 4032), *(int*)(reg + 4036));
    }

    /// <summary>
    /// Copies 64 text members of the report object into layout fields; the members are consecutive
    /// 4-byte string slots from +36 to +288. Codes run in blocks 1–12, 100–112, 150–158, 200–216
    /// and 250–262, and each block continues the slot sequence. So code 100 is the thirteenth slot,
    /// at 36 + 12 * 4 = 84. Adding a field means keeping its code and offset in step with the
    /// object layout.
    /// </summary>
    internal static unsafe void PreencherCampos(CGeradorRelCCe* c, CWKDFCLay* layout) {
        CGeradorRel* rel = (CGeradorRel*)c;
        byte* b = (byte*)c;
        PreencherCampo(rel, layout, 1, ObterTexto((ATL.CSimpleString*)(b + 36)));
        PreencherCampo(rel, layout, 2, ObterTexto((ATL.CSimpleString*)(b + 40)));
        PreencherCampo(rel, layout, 3, ObterTexto((ATL.CSimpleString*)(b + 44)));
        PreencherCampo(rel, layout, 4, ObterTexto((ATL.CSimpleString*)(b + 48)));
        PreencherCampo(rel, layout, 5, ObterTexto((ATL.CSimpleString*)(b + 52)));
        PreencherCampo(rel, layout, 6, ObterTexto((ATL.CSimpleString*)(b + 56)));
        PreencherCampo(rel, layout, 7, ObterTexto((ATL.CSimpleString*)(b + 60)));
        PreencherCampo(rel, layout, 8, ObterTexto((ATL.CSimpleString*)(b + 64)));
        PreencherCampo(rel, layout, 9, ObterTexto((ATL.CSimpleString*)(b + 68)));
        PreencherCampo(rel, layout, 10, ObterTexto((ATL.CSimpleString*)(b + 72)));
        PreencherCampo(rel, layout, 11, ObterTexto((ATL.CSimpleString*)(b + 76)));
        PreencherCampo(rel, layout, 12, ObterTexto((ATL.CSimpleString*)(b + 80)));
        // Codes jump from 12 to 100 here while offsets keep rising by 4; a gap in codes is not a
        // gap in the object.
        PreencherCampo(rel, layout, 100, ObterTexto((ATL.CSimpleString*)(b + 84)));
        PreencherCampo(rel, layout, 101, ObterTexto((ATL.CSimpleString*)(b + 88)));
        PreencherCampo(rel, layout, 102, ObterTexto((ATL.CSimpleString*)(b + 92)));
        PreencherCampo(rel, layout, 103, ObterTexto((ATL.CSimpleString*)(b + 96)));
        PreencherCampo(rel, layout, 104, ObterTexto((ATL.CSimpleString*)(b + 100)));
        PreencherCampo(rel, layout, 105, ObterTexto((ATL.CSimpleString*)(b + 104)));
        PreencherCampo(rel, layout, 106, ObterTexto((ATL.CSimpleString*)(b + 108)));
        PreencherCampo(rel, layout, 107, ObterTexto((ATL.CSimpleString*)(b + 112)));
        PreencherCampo(rel, layout, 108, ObterTexto((ATL.CSimpleString*)(b + 116)));
        PreencherCampo(rel, layout, 109, ObterTexto((ATL.CSimpleString*)(b + 120)));
        PreencherCampo(rel, layout, 110, ObterTexto((ATL.CSimpleString*)(b + 124)));
        PreencherCampo(rel, layout, 111, ObterTexto((ATL.CSimpleString*)(b + 128)));
        PreencherCampo(rel, layout, 112, ObterTexto((ATL.CSimpleString*)(b + 132)));
        PreencherCampo(rel, layout, 150, ObterTexto((ATL.CSimpleString*)(b + 136)));
        PreencherCampo(rel, layout, 151, ObterTexto((ATL.CSimpleString*)(b + 140)));
        PreencherCampo(rel, layout, 152, ObterTexto((ATL.CSimpleString*)(b + 144)));
        PreencherCampo(rel, layout, 153, ObterTexto((ATL.CSimpleString*)(b + 148)));
        PreencherCampo(rel, layout, 154, ObterTexto((ATL.CSimpleString*)(b + 152)));
        PreencherCampo(rel, layout, 155, ObterTexto((ATL.CSimpleString*)(b + 156)));
        PreencherCampo(rel, layout, 156, ObterTexto((ATL.CSimpleString*)(b + 160)));
        PreencherCampo(rel, layout, 157, ObterTexto((ATL.CSimpleString*)(b + 164)));
        PreencherCampo(rel, layout, 158, ObterTexto((ATL.CSimpleString*)(b + 168)));
        PreencherCampo(rel, layout, 200, ObterTexto((ATL.CSimpleString*)(b + 172)));
        PreencherCampo(rel, layout, 201, ObterTexto((ATL.CSimpleString*)(b + 176)));
        PreencherCampo(rel, layout, 202, ObterTexto((ATL.CSimpleString*)(b + 180)));
        PreencherCampo(rel, layout, 203, ObterTexto((ATL.CSimpleString*)(b + 184)));
        PreencherCampo(rel, layout, 204, ObterTexto((ATL.CSimpleString*)(b + 188)));
        PreencherCampo(rel, layout, 205, ObterTexto((ATL.CSimpleString*)(b + 192)));
        PreencherCampo(rel, layout, 206, ObterTexto((ATL.CSimpleString*)(b + 196)));
        PreencherCampo(rel, layout, 207, ObterTexto((ATL.CSimpleString*)(b + 200)));
        PreencherCampo(rel, layout, 208, ObterTexto((ATL.CSimpleString*)(b + 204)));
        PreencherCampo(rel, layout, 209, ObterTexto((ATL.CSimpleString*)(b + 208)));
        PreencherCampo(rel, layout, 210, ObterTexto((ATL.CSimpleString*)(b + 212)));
        PreencherCampo(rel, layout, 211, ObterTexto((ATL.CSimpleString*)(b + 216)));
        PreencherCampo(rel, layout, 212, ObterTexto((ATL.CSimpleString*)(b + 220)));
        PreencherCampo(rel, layout, 213, ObterTexto((ATL.CSimpleString*)(b + 224)));
        PreencherCampo(rel, layout, 214, ObterTexto((ATL.CSimpleString*)(b + 228)));
        PreencherCampo(rel, layout, 215, ObterTexto((ATL.CSimpleString*)(b + 232)));
        PreencherCampo(rel, layout, 216, ObterTexto((ATL.CSimpleString*)(b + 236)));
        PreencherCampo(rel, layout, 250, ObterTexto((ATL.CSimpleString*)(b + 240)));
        PreencherCampo(rel, layout, 251, ObterTexto((ATL.CSimpleString*)(b + 244)));
        PreencherCampo(rel, layout, 252, ObterTexto((ATL.CSimpleString*)(b + 248)));
        PreencherCampo(rel, layout, 253, ObterTexto((ATL.CSimpleString*)(b + 252)));
        PreencherCampo(rel, layout, 254, ObterTexto((ATL.CSimpleString*)(b + 256)));
        PreencherCampo(rel, layout, 255, ObterTexto((ATL.CSimpleString*)(b + 260)));
        PreencherCampo(rel, layout, 256, ObterTexto((ATL.CSimpleString*)(b + 264)));
        PreencherCampo(rel, layout, 257, ObterTexto((ATL.CSimpleString*)(b + 268)));
        PreencherCampo(rel, layout, 258, ObterTexto((ATL.CSimpleString*)(b + 272)));
        PreencherCampo(rel, layout, 259, ObterTexto((ATL.CSimpleString*)(b + 276)));
        PreencherCampo(rel, layout, 260, ObterTexto((ATL.CSimpleString*)(b + 280)));
        PreencherCampo(rel, layout, 261, ObterTexto((ATL.CSimpleString*)(b + 284)));
        PreencherCampo(rel, layout, 262, ObterTexto((ATL.CSimpleString*)(b + 288)));
    }

    /// <summary>
    /// Destroys only the string held 4 bytes into the item; nothing else in the item is released
    /// here.
    /// </summary>
    internal static unsafe void DestruirCGeradorRelDANFECampoItem(CGeradorRelDANFECampoItem* c) {
        DestruirCString((ATL.CString*)((byte*)c + 4));
    }

    /// <summary>
    /// Returns the character '1' (49) as soon as the text contains a digit from 1 to 9, otherwise
    /// '2' (50). So "0,00" and an empty string give '2', while "0,05" gives '1' at its fourth
    /// character. Letters, punctuation and zeros never change the result.
    /// </summary>
    internal static unsafe sbyte ObterIndicadorValor(CGeradorRelDANFE* c, ATL.CString* sValor) {
        if (0 < ObterComprimento((ATL.CSimpleString*)sValor)) {
            int num = 0;
            do {
                if (ObterCaractere((ATL.CSimpleString*)sValor, num) >= 49 && ObterCaractere((ATL.CSimpleString*)sValor, num) <= 57) {
                    return 49;
                }
                num++;
            } while (num < ObterComprimento((ATL.CSimpleString*)sValor));
        }
        return 50;
    }

    /// <summary>
    /// Like the string-array RemoverTodos, but for 8-byte items whose string sits 4 bytes into each
    /// item, so item num's string is at data + num*8 + 4.
    /// </summary>
    internal static unsafe void RemoverTodos(CArrayCampoItem* c) {
        byte* items = *(byte**)((byte*)c + 4);
        if (items != null) {
            int num = 0;
            if (0 < *(int*)((byte*)c + 8)) {
                do {
                    DestruirCString((ATL.CString*)(items + num * 8 + 4));
                    num++;
                } while (num < *(int*)((byte*)c + 8));
            }
            LiberarMemoria(items);
            *(int*)((byte*)c + 4) = 0;
        }
        *(int*)((byte*)c + 12) = 0;
        *(int*)((byte*)c + 8) = 0;
    }

    /// <summary>
    /// Returns the address of item nIndex (data + nIndex*8) when 0 &lt;= nIndex &lt; count. Any
    /// other index raises the invalid-argument exception; the null return is reached only if that
    /// call returns.
    /// </summary>
    internal static unsafe CGeradorRelDANFECampoItem* ObterElemento(CArrayCampoItem* c, int nIndex) {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)c + 8)) {
            return (CGeradorRelDANFECampoItem*)(*(byte**)((byte*)c + 4) + nIndex * 8);
        }
        AfxThrowInvalidArgException();
        return null;
    }

    /// <summary>
    /// Uses the same direction rule as the string-array Serializar: when bit 0 of archive +24 is
    /// set, the count is loaded and the array resized; when it is clear, the count is written. The
    /// items are then moved as raw bytes by SerializarElementos.
    /// </summary>
    internal static unsafe void Serializar(CArrayCampoItem* c, CArchive* e) {
        if ((*(int*)((byte*)e + 24) & 1) == 0) {
            EscreverContagem(e, (uint)(*(int*)((byte*)c + 8)));
        } else {
            uint num = LerContagem(e);
            DefinirTamanho(c, (int)num, -1);
        }
        SerializarElementos(e, *(CGeradorRelDANFECampoItem**)((byte*)c + 4), *(int*)((byte*)c + 8));
    }

    /// <summary>
    /// Moves nCount 8-byte items between the archive and memory as raw bytes. Chunks hold at most
    /// 268435455 items, so chunk * 8 (at most 2147483640) stays within a uint. A null pointer with
    /// a non-zero count raises the invalid-argument exception, and zero items do nothing.
    /// </summary>
    internal static unsafe void SerializarElementos(CArchive* ar, CGeradorRelDANFECampoItem* pElements, int nCount) {
        if (nCount != 0 && pElements == null) {
            AfxThrowInvalidArgException();
        }
        uint remaining = (uint)nCount;
        byte* ptr = (byte*)pElements;
        if ((*(int*)((byte*)ar + 24) & 1) == 0) {
            while (remaining > 0u) {
                // For 300000000 items, the first pass takes 268435455 and the second takes the
                // remaining 31564545.
                uint chunk = remaining < 268435455u ? remaining : 268435455u;
                Escrever(ar, ptr, chunk * 8u);
                remaining -= chunk;
                ptr += chunk * 8u;
            }
        } else {
            while (remaining > 0u) {
                uint chunk = remaining < 268435455u ? remaining : 268435455u;
                uint bytes = chunk * 8u;
                // A read that returns fewer bytes than requested ends loading with an end-of-file
                // archive exception.
                if (Ler(ar, ptr, bytes) != bytes) {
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

    internal static unsafe void LiberarAlocacao(void* p) {
        delete(p);
    }

    /// <summary>
    /// Runs InicializarConexoes. A negative status causes the connections to be released before
    /// that same status is returned; a zero or positive status is returned with the connections
    /// left in place.
    /// </summary>
    internal static unsafe int Inicializar(CGerenciadorConexoesNFSe* c) {
        int num = InicializarConexoes(c);
        if (num < 0) {
            LiberarConexoes(c);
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
    /// Looks up a connection in the manager embedded at +80, using the municipality code stored as
    /// an int at +76.
    /// </summary>
    internal static unsafe CConexaoNFSe* ObterConexao(CGerenciadorNFSe* c) {
        return ObterConexao((CGerenciadorConexoesNFSe*)((byte*)c + 80), (CCodigoMunicipioIBGE.CodigoMunicipioIBGE)(*(int*)((byte*)c + 76)));
    }

    /// <summary>
    /// Stores newValue in the slot that ObterValor returns for key, replacing any pointer already
    /// there; the earlier pointer is not released by this call.
    /// </summary>
    internal static unsafe void DefinirValor(CMapConexoesNFSe* c, CCodigoMunicipioIBGE.CodigoMunicipioIBGE key, CConexaoNFSe* newValue) {
        *(CConexaoNFSe**)ObterValor(c, key) = newValue;
    }

    /// <summary>
    /// Same raw chunked transfer, for 4-byte municipality codes. Chunks of at most 536870911 items
    /// keep chunk * 4 at 2147483644 bytes or less.
    /// </summary>
    internal static unsafe void SerializarElementos(CArchive* ar, CCodigoMunicipioIBGE.CodigoMunicipioIBGE* pElements, int nCount) {
        if (nCount != 0 && pElements == null) {
            AfxThrowInvalidArgException();
        }
        uint remaining = (uint)nCount;
        byte* ptr = (byte*)pElements;
        if ((*(int*)((byte*)ar + 24) & 1) == 0) {
            while (remaining > 0u) {
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                Escrever(ar, ptr, chunk * 4u);
                remaining -= chunk;
                ptr += chunk * 4u;
            }
        } else {
            while (remaining > 0u) {
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                uint bytes = chunk * 4u;
                if (Ler(ar, ptr, bytes) != bytes) {
                    AfxThrowArchiveException(CArchiveException.endOfFile, 0);
                    break;
                }
                remaining -= chunk;
                ptr += bytes;
            }
        }
    }

    /// <summary>
    /// Same transfer for an array of connection pointers, 4 bytes each, with the same
    /// 536870911-item chunk limit. Only the pointer values pass through the archive, not the
    /// objects they point to.
    /// </summary>
    internal static unsafe void SerializarElementos(CArchive* ar, CConexaoNFSe** pElements, int nCount) {
        if (nCount != 0 && pElements == null) {
            AfxThrowInvalidArgException();
        }
        uint remaining = (uint)nCount;
        byte* ptr = (byte*)pElements;
        if ((*(int*)((byte*)ar + 24) & 1) == 0) {
            while (remaining > 0u) {
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                Escrever(ar, ptr, chunk * 4u);
                remaining -= chunk;
                ptr += chunk * 4u;
            }
        } else {
            while (remaining > 0u) {
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                uint bytes = chunk * 4u;
                if (Ler(ar, ptr, bytes) != bytes) {
                    AfxThrowArchiveException(CArchiveException.endOfFile, 0);
                    break;
                }
                remaining -= chunk;
                ptr += bytes;
            }
        }
    }

    /// <summary>
    /// Calls eea with the member at +24, then eeb with the member at +52, and returns 0 regardless
    /// of what they do.
    /// </summary>
    internal static unsafe int edr(CNFECertificados* c) {
        eea(c, (gl*)((byte*)c + 24));
        eeb(c, (gm*)((byte*)c + 52));
        return 0;
    }

    /// <summary>
    /// Same transfer for 512-byte certificate records. The 4194303-item chunk limit keeps chunk *
    /// 512 at 2147483136 bytes or less.
    /// </summary>
    internal static unsafe void SerializarElementos(CArchive* ar, tagREG_DF_CERTIFICADO_INFOPS* pElements, int nCount) {
        if (nCount != 0 && pElements == null) {
            AfxThrowInvalidArgException();
        }
        uint remaining = (uint)nCount;
        byte* ptr = (byte*)pElements;
        if ((*(int*)((byte*)ar + 24) & 1) == 0) {
            while (remaining > 0u) {
                uint chunk = remaining < 4194303u ? remaining : 4194303u;
                Escrever(ar, ptr, chunk * 512u);
                remaining -= chunk;
                ptr += chunk * 512u;
            }
        } else {
            while (remaining > 0u) {
                uint chunk = remaining < 4194303u ? remaining : 4194303u;
                uint bytes = chunk * 512u;
                if (Ler(ar, ptr, bytes) != bytes) {
                    AfxThrowArchiveException(CArchiveException.endOfFile, 0);
                    break;
                }
                remaining -= chunk;
                ptr += bytes;
            }
        }
    }

    /// <summary>
    /// Destroys the string that occupies the very start of the association node.
    /// </summary>
    internal static unsafe void DestruirCAssoc(v.CAssoc* c) {
        DestruirCString((ATL.CString*)c);
    }

    /// <summary>
    /// Same transfer for 16-bit values. Chunks of 1073741823 items cap each call at 2147483646
    /// bytes.
    /// </summary>
    internal static unsafe void SerializarElementos(CArchive* ar, ushort* pElements, int nCount) {
        if (nCount != 0 && pElements == null) {
            AfxThrowInvalidArgException();
        }
        uint remaining = (uint)nCount;
        byte* ptr = (byte*)pElements;
        if ((*(int*)((byte*)ar + 24) & 1) == 0) {
            while (remaining > 0u) {
                uint chunk = remaining < 1073741823u ? remaining : 1073741823u;
                Escrever(ar, ptr, chunk * 2u);
                remaining -= chunk;
                ptr += chunk * 2u;
            }
        } else {
            while (remaining > 0u) {
                uint chunk = remaining < 1073741823u ? remaining : 1073741823u;
                uint bytes = chunk * 2u;
                if (Ler(ar, ptr, bytes) != bytes) {
                    AfxThrowArchiveException(CArchiveException.endOfFile, 0);
                    break;
                }
                remaining -= chunk;
                ptr += bytes;
            }
        }
    }

    /// <summary>
    /// Returns the wrapped BSTR pointer itself, which may be null; the wrapper keeps ownership.
    /// </summary>
    internal static unsafe char* ObterTexto(ATL.CComBSTR* c) {
        return *(char**)c;
    }

    /// <summary>
    /// Frees the wrapped string with SysFreeString. The field is not cleared, so the wrapper must
    /// not be used afterwards.
    /// </summary>
    internal static unsafe void DestruirCComBSTR(ATL.CComBSTR* c) {
        SysFreeString(*(char**)c);
    }

    /// <summary>
    /// Builds a BSTR from a null-terminated narrow string through A2WBSTR, where -1 means the
    /// length is found from the terminator. A null source produces a null BSTR without error. A
    /// failed conversion stores null and raises an HRESULT exception.
    /// </summary>
    internal static unsafe ATL.CComBSTR* ConstruirCComBSTR(ATL.CComBSTR* c, sbyte* pSrc) {
        if (pSrc != null) {
            char* num = A2WBSTR(pSrc, -1);
            *(char**)c = num;
            if (num != null) {
                return c;
            }
            LancarExcecaoHResult(-2147024882);
        }
        *(char**)c = null;
        return c;
    }

    /// <summary>
    /// Deletes the marker file armazenar.dat from the directory named by the narrow string at +1200
    /// of the directories record. File.Delete does not throw when the file is absent, so this can
    /// be called when no request is pending. With ExisteSolicitacaoArmazenamento, the file itself
    /// is the only state the two methods share.
    /// </summary>
    internal static unsafe void ApagarSolicitacaoArmazenamento(CNFeWKBase* c, tagREG_NFE_DIRETORIOS_NFSNFEPS* RegDiretoriosNFe) {
        string sArq2 = "armazenar.dat";
        File.Delete(Path.Combine(new string((sbyte*)RegDiretoriosNFe + 1200), sArq2));
    }

    /// <summary>
    /// Reports whether armazenar.dat exists in the same directory that
    /// ApagarSolicitacaoArmazenamento uses; any change to the offset or file name must be made in
    /// both.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ExisteSolicitacaoArmazenamento(CNFeWKBase* c, tagREG_NFE_DIRETORIOS_NFSNFEPS* RegDiretoriosNFe) {
        string sArq2 = "armazenar.dat";
        return File.Exists(Path.Combine(new string((sbyte*)RegDiretoriosNFe + 1200), sArq2));
    }

    /// <summary>
    /// Always writes 5000 into iIntervalo and returns 0; the caller's value is overwritten, not
    /// combined.
    /// </summary>
    internal static unsafe int ObterIntervalo(CWKPortalArmazenamento* c, int* iIntervalo) {
        *iIntervalo = 5000;
        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UsaEvento(CWKPortalArmazenamento* c) {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool efm(CWKPortalArmazenamento* c) {
        return false;
    }

    internal static unsafe uint ObterCodigoServico(CWKPortalArmazenamento* c) {
        return 15u;
    }

    /// <summary>
    /// Maps result codes 1–9 to Portuguese messages. Any other value, such as 0 or 10, yields "Erro
    /// desconhecido: " followed by Erro as string.Format renders it.
    /// </summary>
    internal static unsafe string ObterDescricaoResultado(CWKPortalArmazenamento* c, ResultadoGuardaNFe Erro) {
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

    /// <summary>
    /// Returns the pointer stored in the wrapper's first field, with no other call made.
    /// </summary>
    internal static unsafe ATL.gp* ObterPonteiro(ATL.gq* c) {
        return *(ATL.gp**)c;
    }

    /// <summary>
    /// Sets the wrapper's first 4 bytes to zero, giving an empty pointer, and returns the same
    /// address.
    /// </summary>
    internal static unsafe ATL.gy* ConstruirPonteiro(ATL.gy* c) {
        *(int*)c = 0;
        return c;
    }

    internal static unsafe ATL.cv* ObterPonteiro(ATL.hb* c) {
        return *(ATL.cv**)c;
    }

    internal static unsafe ATL.gz* ConstruirPonteiro(ATL.gz* c) {
        *(int*)c = 0;
        return c;
    }

    internal static unsafe ATL.hd* ObterPonteiro(ATL.hc* c) {
        return *(ATL.hd**)c;
    }

    internal static unsafe ATL.ha* ConstruirPonteiro(ATL.ha* c) {
        *(int*)c = 0;
        return c;
    }

    internal static unsafe ATL.ct* ObterPonteiro(ATL.he* c) {
        return *(ATL.ct**)c;
    }

    /// <summary>
    /// Returns 1 when the count at +8 is zero and 0 otherwise, as an int rather than a bool.
    /// </summary>
    internal static unsafe int EstaVazio(CArrayByte* c) {
        return (*(int*)((byte*)c + 8) == 0) ? 1 : 0;
    }

    /// <summary>
    /// Bounds-checked access that returns data + nIndex when 0 &lt;= nIndex &lt; count. With a
    /// count of 5, index 4 is the last valid byte and index 5 raises the invalid-argument
    /// exception.
    /// </summary>
    internal static unsafe byte* ObterElemento(CArrayByte* c, int nIndex) {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)c + 8)) {
            return *(byte**)((byte*)c + 4) + nIndex;
        }
        AfxThrowInvalidArgException();
        return null;
    }

    internal static unsafe int ObterTamanho(CArrayInt* c) {
        return *(int*)((byte*)c + 8);
    }

    /// <summary>
    /// Pointer arithmetic on int* scales by 4, so index 2 is the int 8 bytes past the data pointer.
    /// Out-of-range indexes raise the invalid-argument exception.
    /// </summary>
    internal static unsafe int* ObterElemento(CArrayInt* c, int nIndex) {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)c + 8)) {
            return *(int**)((byte*)c + 4) + nIndex;
        }
        AfxThrowInvalidArgException();
        return null;
    }

    /// <summary>
    /// Returns the raw data pointer with no count check; callers should read no more than
    /// ObterTamanho elements from it.
    /// </summary>
    internal static unsafe int* ObterDados(CArrayInt* c) {
        return *(int**)((byte*)c + 4);
    }
}
