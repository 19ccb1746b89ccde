/*
 * Provides the array helpers for a set of fixed-size record arrays, each of which keeps its
 * element buffer pointer at offset 4 and its element count at offset 8. The functions here read
 * those two words to check bounds, remove elements, append elements and serialize the arrays.
 * Serializar writes or reads the count through the archive, then hands the buffer to a
 * SerializarElementos overload, which moves raw bytes in chunks sized so that each chunk's byte
 * count fits in an int. RemoverElementos closes gaps through MoverMemoria, which turns memmove_s
 * result codes into exceptions. The file ends with a file-copy wrapper and a routine that frees
 * the CoTaskMem buffers held by an event record and its nested array.
 */
using ADODB;

internal partial class Module1
{
	/// <summary>
	/// Deletes nCount 1206-byte elements starting at nIndex by sliding the tail down over them and
	/// lowering the count. The buffer itself is not shrunk. Example: with count 10, nIndex 2 and
	/// nCount 3, num is 5 and the tail holds 5 elements. Those 6030 bytes move from element 5 to
	/// element 2, and the count becomes 7.
	/// </summary>
	internal static unsafe void RemoverElementos(CArrayMestreWebService2* c, int nIndex, int nCount)
	{
		int num = nIndex + nCount;
		// The last two tests catch int overflow of nIndex + nCount, which would wrap negative and
		// otherwise pass the upper-bound check against the count.
		if (nIndex < 0 || nCount < 0 || num > *(int*)((long)c + 8L) || num < nIndex || num < nCount)
		{
			AfxThrowInvalidArgException();
			return;
		}
		// num2 is the number of elements after the removed range. When it is zero the range ends
		// at the array end, so only the count changes.
		int num2 = *(int*)((long)c + 8L) - num;
		if (num2 != 0)
		{
			uint num3 = (uint)(num2 * 1206);
			int num4 = *(int*)((long)c + 4L);
			// Capacity and length are both num3, the size of the tail in bytes. The destination is
			// element nIndex and the source is element num of the same buffer.
			MoverMemoria((void*)(nIndex * 1206 + num4), num3, (void*)(num * 1206 + num4), num3);
		}
		*(int*)((long)c + 8L) = *(int*)((long)c + 8L) - nCount;
	}

	/// <summary>
	/// Bit 0 of the word at offset 24 of the archive picks the direction. When the bit is clear,
	/// the current count is written and then the elements. When it is set, the count is read, the
	/// array is resized to it, and the elements are read into the buffer.
	/// </summary>
	internal static unsafe void Serializar(CArrayMestreWebService2* c, CArchive* e)
	{
		if ((*(int*)((long)e + 24L) & 1) == 0)
		{
			EscreverContagem(e, (uint)(*(int*)((long)c + 8L)));
		}
		else
		{
			uint size = LerContagem(e);
			// The buffer pointer and count passed below are fetched only after this resize, so the
			// elements are read into the storage DefinirTamanho leaves behind.
			DefinirTamanho(c, (int)size, -1);
		}
		// Element bytes follow the count in the stream, so a reader must take the count first and
		// then exactly that many records.
		SerializarElementos(e, (tagREG_MESTRE_WEBSERVICE_NFSNFEPS*)(*(int*)((long)c + 4L)), *(int*)((long)c + 8L));
	}

	/// <summary>
	/// Returns the count word as is, with no checks.
	/// </summary>
	internal static unsafe int ObterTamanho(CArrayMestreWebServiceUF* c)
	{
		return *(int*)((long)c + 8L);
	}

	/// <summary>
	/// Returns the raw buffer pointer with no bounds check; callers must stay below the count from
	/// ObterTamanho.
	/// </summary>
	internal static unsafe tagREG_MESTRE_WEBSERVICE_UF_NFSNFEPS* ObterDados(CArrayMestreWebServiceUF* c)
	{
		return (tagREG_MESTRE_WEBSERVICE_UF_NFSNFEPS*)(*(int*)((long)c + 4L));
	}

	/// <summary>
	/// Uses the same count-then-elements scheme as the other overloads, with the 1202-byte UF
	/// record serializer.
	/// </summary>
	internal static unsafe void Serializar(CArrayMestreWebServiceUF* c, CArchive* e)
	{
		if ((*(int*)((long)e + 24L) & 1) == 0)
		{
			EscreverContagem(e, (uint)(*(int*)((long)c + 8L)));
		}
		else
		{
			uint size = LerContagem(e);
			DefinirTamanho(c, (int)size, -1);
		}
		SerializarElementos(e, (tagREG_MESTRE_WEBSERVICE_UF_NFSNFEPS*)(*(int*)((long)c + 4L)), *(int*)((long)c + 8L));
	}

	/// <summary>
	/// Shares the 1206-byte record type and its element serializer with the CArrayMestreWebService2
	/// overload.
	/// </summary>
	internal static unsafe void Serializar(CArrayMestreWebService3* c, CArchive* e)
	{
		if ((*(int*)((long)e + 24L) & 1) == 0)
		{
			EscreverContagem(e, (uint)(*(int*)((long)c + 8L)));
		}
		else
		{
			uint size = LerContagem(e);
			DefinirTamanho(c, (int)size, -1);
		}
		SerializarElementos(e, (tagREG_MESTRE_WEBSERVICE_NFSNFEPS*)(*(int*)((long)c + 4L)), *(int*)((long)c + 8L));
	}

	/// <summary>
	/// Keeps the same direction test and the same resize-before-read order, and uses the UF record
	/// serializer.
	/// </summary>
	internal static unsafe void Serializar(CArrayMestreWebServiceUF2* c, CArchive* e)
	{
		if ((*(int*)((long)e + 24L) & 1) == 0)
		{
			EscreverContagem(e, (uint)(*(int*)((long)c + 8L)));
		}
		else
		{
			uint size = LerContagem(e);
			DefinirTamanho(c, (int)size, -1);
		}
		SerializarElementos(e, (tagREG_MESTRE_WEBSERVICE_UF_NFSNFEPS*)(*(int*)((long)c + 4L)), *(int*)((long)c + 8L));
	}

	/// <summary>
	/// Reads the byte count directly from offset 8.
	/// </summary>
	internal static unsafe int ObterTamanho(CArrayByte* c)
	{
		return *(int*)((long)c + 8L);
	}

	/// <summary>
	/// Returns the start of the byte buffer; it may be null when nothing has been allocated.
	/// </summary>
	internal static unsafe byte* ObterDados(CArrayByte* c)
	{
		return (byte*)(*(int*)((long)c + 4L));
	}

	/// <summary>
	/// For a byte array the stream holds the count followed by that many raw bytes.
	/// </summary>
	internal static unsafe void Serializar(CArrayByte* c, CArchive* e)
	{
		if ((*(int*)((long)e + 24L) & 1) == 0)
		{
			EscreverContagem(e, (uint)(*(int*)((long)c + 8L)));
		}
		else
		{
			uint size = LerContagem(e);
			DefinirTamanho(c, (int)size, -1);
		}
		SerializarElementos(e, (byte*)(*(int*)((long)c + 4L)), *(int*)((long)c + 8L));
	}

	/// <summary>
	/// UF3 records go through the same 1202-byte UF serializer as the other UF arrays.
	/// </summary>
	internal static unsafe void Serializar(CArrayMestreWebServiceUF3* c, CArchive* e)
	{
		if ((*(int*)((long)e + 24L) & 1) == 0)
		{
			EscreverContagem(e, (uint)(*(int*)((long)c + 8L)));
		}
		else
		{
			uint size = LerContagem(e);
			DefinirTamanho(c, (int)size, -1);
		}
		SerializarElementos(e, (tagREG_MESTRE_WEBSERVICE_UF_NFSNFEPS*)(*(int*)((long)c + 4L)), *(int*)((long)c + 8L));
	}

	internal static unsafe int ObterTamanho(CArrayByte2* c)
	{
		return *(int*)((long)c + 8L);
	}

	/// <summary>
	/// Any index outside 0..count-1, negative included, raises an invalid-argument exception. With
	/// one-byte elements the address is simply buffer + nIndex.
	/// </summary>
	internal static unsafe byte* ObterElemento(CArrayByte2* c, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((long)c + 8L))
		{
			return (byte*)(*(int*)((long)c + 4L) + nIndex);
		}
		AfxThrowInvalidArgException();
		return null;
	}

	internal static unsafe byte* ObterDados(CArrayByte2* c)
	{
		return (byte*)(*(int*)((long)c + 4L));
	}

	/// <summary>
	/// Elements are 1520 bytes apart, so index 2 maps to buffer + 3040. Out-of-range indexes throw
	/// instead of returning an address.
	/// </summary>
	internal static unsafe tagREG_NFECONSULTANF_RET_PROTNFE_NFSNFEPS* ObterElemento(CArrayProtNFe* c, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((long)c + 8L))
		{
			return (tagREG_NFECONSULTANF_RET_PROTNFE_NFSNFEPS*)(nIndex * 1520 + *(int*)((long)c + 4L));
		}
		AfxThrowInvalidArgException();
		return null;
	}

	/// <summary>
	/// Works the same way as the 1206-byte removal, with the same overflow and range checks, but on
	/// 1520-byte elements.
	/// </summary>
	internal static unsafe void RemoverElementos(CArrayProtNFe* c, int nIndex, int nCount)
	{
		int num = nIndex + nCount;
		if (nIndex < 0 || nCount < 0 || num > *(int*)((long)c + 8L) || num < nIndex || num < nCount)
		{
			AfxThrowInvalidArgException();
			return;
		}
		int num2 = *(int*)((long)c + 8L) - num;
		if (num2 != 0)
		{
			uint num3 = (uint)(num2 * 1520);
			int num4 = *(int*)((long)c + 4L);
			// Example: removing index 0 from 4 elements moves 3 × 1520 = 4560 bytes down by one
			// slot.
			MoverMemoria((void*)(nIndex * 1520 + num4), num3, (void*)(num * 1520 + num4), num3);
		}
		*(int*)((long)c + 8L) = *(int*)((long)c + 8L) - nCount;
	}

	/// <summary>
	/// The direction bit decides whether the count is written or read; in the read case the array
	/// is resized before its 1520-byte records are loaded.
	/// </summary>
	internal static unsafe void Serializar(CArrayProtNFe* c, CArchive* e)
	{
		if ((*(int*)((long)e + 24L) & 1) == 0)
		{
			EscreverContagem(e, (uint)(*(int*)((long)c + 8L)));
		}
		else
		{
			uint size = LerContagem(e);
			DefinirTamanho(c, (int)size, -1);
		}
		SerializarElementos(e, (tagREG_NFECONSULTANF_RET_PROTNFE_NFSNFEPS*)(*(int*)((long)c + 4L)), *(int*)((long)c + 8L));
	}

	/// <summary>
	/// Sends its elements through the RETCANCNFE serializer, which also uses a 1520-byte stride.
	/// </summary>
	internal static unsafe void Serializar(CArrayRetCancNFe* c, CArchive* e)
	{
		if ((*(int*)((long)e + 24L) & 1) == 0)
		{
			EscreverContagem(e, (uint)(*(int*)((long)c + 8L)));
		}
		else
		{
			uint size = LerContagem(e);
			DefinirTamanho(c, (int)size, -1);
		}
		SerializarElementos(e, (tagREG_NFECONSULTANF_RET_RETCANCNFE_NFSNFEPS*)(*(int*)((long)c + 4L)), *(int*)((long)c + 8L));
	}

	/// <summary>
	/// Fixes the destination capacity at 300 bytes, so callers supply only the source and the count
	/// to copy.
	/// </summary>
	internal static unsafe int strncpy_s(a.CharArray300* _Dest, sbyte* _Source, uint _Count)
	{
		return strncpy_s((sbyte*)_Dest, 300u, _Source, _Count);
	}

	/// <summary>
	/// Appends by passing the current count to DefinirElemento as the index, then returns that
	/// index. For example, with 4 elements the record is set at index 4 and 4 is returned. The
	/// record is passed by value.
	/// </summary>
	internal static unsafe int Adicionar(CArrayRetDPEC* c, tagREG_NFEDPEC_RECEPCAO_RET_NFSNFEPS newElement)
	{
		int num = *(int*)((long)c + 8L);
		DefinirElemento(c, num, newElement);
		return num;
	}

	/// <summary>
	/// DPEC records are 4864 bytes each, which is the largest stride among the arrays here.
	/// </summary>
	internal static unsafe void Serializar(CArrayRetDPEC* c, CArchive* e)
	{
		if ((*(int*)((long)e + 24L) & 1) == 0)
		{
			EscreverContagem(e, (uint)(*(int*)((long)c + 8L)));
		}
		else
		{
			uint size = LerContagem(e);
			DefinirTamanho(c, (int)size, -1);
		}
		SerializarElementos(e, (tagREG_NFEDPEC_RECEPCAO_RET_NFSNFEPS*)(*(int*)((long)c + 4L)), *(int*)((long)c + 8L));
	}

	/// <summary>
	/// Correction entries are 550-byte records; the count-then-data order matches the other arrays.
	/// </summary>
	internal static unsafe void Serializar(CArrayInfCorrecaoCTe* c, CArchive* e)
	{
		if ((*(int*)((long)e + 24L) & 1) == 0)
		{
			EscreverContagem(e, (uint)(*(int*)((long)c + 8L)));
		}
		else
		{
			uint size = LerContagem(e);
			DefinirTamanho(c, (int)size, -1);
		}
		SerializarElementos(e, (tagREG_EVENTOCT_DETEVENTO_CCE_INFCORRECAO_NFSNFEPS*)(*(int*)((long)c + 4L)), *(int*)((long)c + 8L));
	}

	/// <summary>
	/// Uses the same 1520-byte stride and bounds check as the ProtNFe accessor.
	/// </summary>
	internal static unsafe tagREG_CTECONSULTACT_RET_PROTCTE_NFSNFEPS* ObterElemento(CArrayProtCTe* c, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((long)c + 8L))
		{
			return (tagREG_CTECONSULTACT_RET_PROTCTE_NFSNFEPS*)(nIndex * 1520 + *(int*)((long)c + 4L));
		}
		AfxThrowInvalidArgException();
		return null;
	}

	/// <summary>
	/// Removes a range of 1520-byte records in place; the same overflow and range checks apply.
	/// </summary>
	internal static unsafe void RemoverElementos(CArrayProtCTe* c, int nIndex, int nCount)
	{
		int num = nIndex + nCount;
		if (nIndex < 0 || nCount < 0 || num > *(int*)((long)c + 8L) || num < nIndex || num < nCount)
		{
			AfxThrowInvalidArgException();
			return;
		}
		int num2 = *(int*)((long)c + 8L) - num;
		if (num2 != 0)
		{
			uint num3 = (uint)(num2 * 1520);
			int num4 = *(int*)((long)c + 4L);
			MoverMemoria((void*)(nIndex * 1520 + num4), num3, (void*)(num * 1520 + num4), num3);
		}
		*(int*)((long)c + 8L) = *(int*)((long)c + 8L) - nCount;
	}

	/// <summary>
	/// Writes or reads the count, then passes the buffer to the ProtCTe element serializer.
	/// </summary>
	internal static unsafe void Serializar(CArrayProtCTe* c, CArchive* e)
	{
		if ((*(int*)((long)e + 24L) & 1) == 0)
		{
			EscreverContagem(e, (uint)(*(int*)((long)c + 8L)));
		}
		else
		{
			uint size = LerContagem(e);
			DefinirTamanho(c, (int)size, -1);
		}
		SerializarElementos(e, (tagREG_CTECONSULTACT_RET_PROTCTE_NFSNFEPS*)(*(int*)((long)c + 4L)), *(int*)((long)c + 8L));
	}

	/// <summary>
	/// The cancellation records for this array also use a 1520-byte stride.
	/// </summary>
	internal static unsafe void Serializar(CArrayRetCancCTe* c, CArchive* e)
	{
		if ((*(int*)((long)e + 24L) & 1) == 0)
		{
			EscreverContagem(e, (uint)(*(int*)((long)c + 8L)));
		}
		else
		{
			uint size = LerContagem(e);
			DefinirTamanho(c, (int)size, -1);
		}
		SerializarElementos(e, (tagREG_CTECONSULTACT_RET_RETCANCCTE_NFSNFEPS*)(*(int*)((long)c + 4L)), *(int*)((long)c + 8L));
	}

	/// <summary>
	/// Places the new 6900-byte record at index count and returns that index to the caller.
	/// </summary>
	internal static unsafe int Adicionar(CArrayInfCad* c, tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS newElement)
	{
		int num = *(int*)((long)c + 8L);
		DefinirElemento(c, num, newElement);
		return num;
	}

	/// <summary>
	/// Serializes the 6900-byte InfCad records after their count.
	/// </summary>
	internal static unsafe void Serializar(CArrayInfCad* c, CArchive* e)
	{
		if ((*(int*)((long)e + 24L) & 1) == 0)
		{
			EscreverContagem(e, (uint)(*(int*)((long)c + 8L)));
		}
		else
		{
			uint size = LerContagem(e);
			DefinirTamanho(c, (int)size, -1);
		}
		SerializarElementos(e, (tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS*)(*(int*)((long)c + 4L)), *(int*)((long)c + 8L));
	}

	/// <summary>
	/// Moves nCount 1206-byte records between memory and the archive, chunk by chunk. A chunk holds
	/// at most 1780666 records because 1780666 × 1206 = 2147483196, the largest multiple of 1206
	/// not above int.MaxValue, so the byte count fits the int cast used to advance the pointer.
	/// Example: nCount 3 gives a single chunk of 3618 bytes.
	/// </summary>
	internal static unsafe void SerializarElementos(CArchive* ar, tagREG_MESTRE_WEBSERVICE_NFSNFEPS* pElements, int nCount)
	{
		// A null buffer is accepted only when there is nothing to transfer.
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((long)ar + 24L) & 1) == 0)
		{
			uint num = (uint)nCount;
			tagREG_MESTRE_WEBSERVICE_NFSNFEPS* ptr = pElements;
			if ((uint)nCount > 0U)
			{
				do
				{
					uint num3 = ((num < 1780666U) ? num : 1780666U);
					uint num2 = num3 * 1206U;
					// Each write covers a whole chunk, and the pointer then moves past exactly
					// those bytes.
					Escrever(ar, ptr, num2);
					num -= num3;
					ptr = (tagREG_MESTRE_WEBSERVICE_NFSNFEPS*)((long)(int)num2 + (long)ptr);
				}
				while (num > 0U);
			}
			// The write path returns here and never reaches the archive exception at the end.
			return;
		}
		else
		{
			uint num4 = (uint)nCount;
			tagREG_MESTRE_WEBSERVICE_NFSNFEPS* ptr2 = pElements;
			if ((uint)nCount <= 0U)
			{
				return;
			}
			do
			{
				uint num5 = ((num4 < 1780666U) ? num4 : 1780666U);
				uint num6 = num5 * 1206U;
				uint num7 = num6;
				// A short read breaks out with records still pending, so num4 stays nonzero and
				// the archive exception below is raised.
				if (Ler(ar, ptr2, num7) != num7)
				{
					break;
				}
				num4 -= num5;
				ptr2 = (tagREG_MESTRE_WEBSERVICE_NFSNFEPS*)((long)(int)num6 + (long)ptr2);
			}
			while (num4 > 0U);
			if (num4 == 0U)
			{
				return;
			}
		}
		// Reached only when a read returned fewer bytes than requested.
		AfxThrowArchiveException(3, 0);
	}

	/// <summary>
	/// Handles 1202-byte UF records. The chunk cap is 1786592, since 1786592 × 1202 = 2147483584,
	/// which is still within int.MaxValue.
	/// </summary>
	internal static unsafe void SerializarElementos(CArchive* ar, tagREG_MESTRE_WEBSERVICE_UF_NFSNFEPS* pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((long)ar + 24L) & 1) == 0)
		{
			uint num = (uint)nCount;
			tagREG_MESTRE_WEBSERVICE_UF_NFSNFEPS* ptr = pElements;
			if ((uint)nCount > 0U)
			{
				do
				{
					uint num3 = ((num < 1786592U) ? num : 1786592U);
					uint num2 = num3 * 1202U;
					Escrever(ar, ptr, num2);
					num -= num3;
					ptr = (tagREG_MESTRE_WEBSERVICE_UF_NFSNFEPS*)((long)(int)num2 + (long)ptr);
				}
				while (num > 0U);
			}
			return;
		}
		else
		{
			uint num4 = (uint)nCount;
			tagREG_MESTRE_WEBSERVICE_UF_NFSNFEPS* ptr2 = pElements;
			if ((uint)nCount <= 0U)
			{
				return;
			}
			do
			{
				uint num5 = ((num4 < 1786592U) ? num4 : 1786592U);
				uint num6 = num5 * 1202U;
				uint num7 = num6;
				if (Ler(ar, ptr2, num7) != num7)
				{
					break;
				}
				num4 -= num5;
				ptr2 = (tagREG_MESTRE_WEBSERVICE_UF_NFSNFEPS*)((long)(int)num6 + (long)ptr2);
			}
			while (num4 > 0U);
			if (num4 == 0U)
			{
				return;
			}
		}
		AfxThrowArchiveException(3, 0);
	}

	/// <summary>
	/// Handles 1520-byte records. The cap is 1412818, since 1412818 × 1520 = 2147483360.
	/// </summary>
	internal static unsafe void SerializarElementos(CArchive* ar, tagREG_NFECONSULTANF_RET_PROTNFE_NFSNFEPS* pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((long)ar + 24L) & 1) == 0)
		{
			uint num = (uint)nCount;
			tagREG_NFECONSULTANF_RET_PROTNFE_NFSNFEPS* ptr = pElements;
			if ((uint)nCount > 0U)
			{
				do
				{
					uint num3 = ((num < 1412818U) ? num : 1412818U);
					uint num2 = num3 * 1520U;
					Escrever(ar, ptr, num2);
					num -= num3;
					ptr = (tagREG_NFECONSULTANF_RET_PROTNFE_NFSNFEPS*)((long)(int)num2 + (long)ptr);
				}
				while (num > 0U);
			}
			return;
		}
		else
		{
			uint num4 = (uint)nCount;
			tagREG_NFECONSULTANF_RET_PROTNFE_NFSNFEPS* ptr2 = pElements;
			if ((uint)nCount <= 0U)
			{
				return;
			}
			do
			{
				uint num5 = ((num4 < 1412818U) ? num4 : 1412818U);
				uint num6 = num5 * 1520U;
				uint num7 = num6;
				if (Ler(ar, ptr2, num7) != num7)
				{
					break;
				}
				num4 -= num5;
				ptr2 = (tagREG_NFECONSULTANF_RET_PROTNFE_NFSNFEPS*)((long)(int)num6 + (long)ptr2);
			}
			while (num4 > 0U);
			if (num4 == 0U)
			{
				return;
			}
		}
		AfxThrowArchiveException(3, 0);
	}

	/// <summary>
	/// The RETCANCNFE records share the 1520-byte size and the 1412818-record chunk cap.
	/// </summary>
	internal static unsafe void SerializarElementos(CArchive* ar, tagREG_NFECONSULTANF_RET_RETCANCNFE_NFSNFEPS* pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((long)ar + 24L) & 1) == 0)
		{
			uint num = (uint)nCount;
			tagREG_NFECONSULTANF_RET_RETCANCNFE_NFSNFEPS* ptr = pElements;
			if ((uint)nCount > 0U)
			{
				do
				{
					uint num3 = ((num < 1412818U) ? num : 1412818U);
					uint num2 = num3 * 1520U;
					Escrever(ar, ptr, num2);
					num -= num3;
					ptr = (tagREG_NFECONSULTANF_RET_RETCANCNFE_NFSNFEPS*)((long)(int)num2 + (long)ptr);
				}
				while (num > 0U);
			}
			return;
		}
		else
		{
			uint num4 = (uint)nCount;
			tagREG_NFECONSULTANF_RET_RETCANCNFE_NFSNFEPS* ptr2 = pElements;
			if ((uint)nCount <= 0U)
			{
				return;
			}
			do
			{
				uint num5 = ((num4 < 1412818U) ? num4 : 1412818U);
				uint num6 = num5 * 1520U;
				uint num7 = num6;
				if (Ler(ar, ptr2, num7) != num7)
				{
					break;
				}
				num4 -= num5;
				ptr2 = (tagREG_NFECONSULTANF_RET_RETCANCNFE_NFSNFEPS*)((long)(int)num6 + (long)ptr2);
			}
			while (num4 > 0U);
			if (num4 == 0U)
			{
				return;
			}
		}
		AfxThrowArchiveException(3, 0);
	}

	/// <summary>
	/// Handles 4864-byte records. The cap is 441505, since 441505 × 4864 = 2147480320.
	/// </summary>
	internal static unsafe void SerializarElementos(CArchive* ar, tagREG_NFEDPEC_RECEPCAO_RET_NFSNFEPS* pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((long)ar + 24L) & 1) == 0)
		{
			uint num = (uint)nCount;
			tagREG_NFEDPEC_RECEPCAO_RET_NFSNFEPS* ptr = pElements;
			if ((uint)nCount > 0U)
			{
				do
				{
					uint num3 = ((num < 441505U) ? num : 441505U);
					uint num2 = num3 * 4864U;
					Escrever(ar, ptr, num2);
					num -= num3;
					ptr = (tagREG_NFEDPEC_RECEPCAO_RET_NFSNFEPS*)((long)(int)num2 + (long)ptr);
				}
				while (num > 0U);
			}
			return;
		}
		else
		{
			uint num4 = (uint)nCount;
			tagREG_NFEDPEC_RECEPCAO_RET_NFSNFEPS* ptr2 = pElements;
			if ((uint)nCount <= 0U)
			{
				return;
			}
			do
			{
				uint num5 = ((num4 < 441505U) ? num4 : 441505U);
				uint num6 = num5 * 4864U;
				uint num7 = num6;
				if (Ler(ar, ptr2, num7) != num7)
				{
					break;
				}
				num4 -= num5;
				ptr2 = (tagREG_NFEDPEC_RECEPCAO_RET_NFSNFEPS*)((long)(int)num6 + (long)ptr2);
			}
			while (num4 > 0U);
			if (num4 == 0U)
			{
				return;
			}
		}
		AfxThrowArchiveException(3, 0);
	}

	/// <summary>
	/// Handles 550-byte records. The cap is 3904515, since 3904515 × 550 = 2147483250.
	/// </summary>
	internal static unsafe void SerializarElementos(CArchive* ar, tagREG_EVENTOCT_DETEVENTO_CCE_INFCORRECAO_NFSNFEPS* pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((long)ar + 24L) & 1) == 0)
		{
			uint num = (uint)nCount;
			tagREG_EVENTOCT_DETEVENTO_CCE_INFCORRECAO_NFSNFEPS* ptr = pElements;
			if ((uint)nCount > 0U)
			{
				do
				{
					uint num3 = ((num < 3904515U) ? num : 3904515U);
					uint num2 = num3 * 550U;
					Escrever(ar, ptr, num2);
					num -= num3;
					ptr = (tagREG_EVENTOCT_DETEVENTO_CCE_INFCORRECAO_NFSNFEPS*)((long)(int)num2 + (long)ptr);
				}
				while (num > 0U);
			}
			return;
		}
		else
		{
			uint num4 = (uint)nCount;
			tagREG_EVENTOCT_DETEVENTO_CCE_INFCORRECAO_NFSNFEPS* ptr2 = pElements;
			if ((uint)nCount <= 0U)
			{
				return;
			}
			do
			{
				uint num5 = ((num4 < 3904515U) ? num4 : 3904515U);
				uint num6 = num5 * 550U;
				uint num7 = num6;
				if (Ler(ar, ptr2, num7) != num7)
				{
					break;
				}
				num4 -= num5;
				ptr2 = (tagREG_EVENTOCT_DETEVENTO_CCE_INFCORRECAO_NFSNFEPS*)((long)(int)num6 + (long)ptr2);
			}
			while (num4 > 0U);
			if (num4 == 0U)
			{
				return;
			}
		}
		AfxThrowArchiveException(3, 0);
	}

	/// <summary>
	/// Uses the same 1520-byte size and chunking as the ProtNFe serializer.
	/// </summary>
	internal static unsafe void SerializarElementos(CArchive* ar, tagREG_CTECONSULTACT_RET_PROTCTE_NFSNFEPS* pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((long)ar + 24L) & 1) == 0)
		{
			uint num = (uint)nCount;
			tagREG_CTECONSULTACT_RET_PROTCTE_NFSNFEPS* ptr = pElements;
			if ((uint)nCount > 0U)
			{
				do
				{
					uint num3 = ((num < 1412818U) ? num : 1412818U);
					uint num2 = num3 * 1520U;
					Escrever(ar, ptr, num2);
					num -= num3;
					ptr = (tagREG_CTECONSULTACT_RET_PROTCTE_NFSNFEPS*)((long)(int)num2 + (long)ptr);
				}
				while (num > 0U);
			}
			return;
		}
		else
		{
			uint num4 = (uint)nCount;
			tagREG_CTECONSULTACT_RET_PROTCTE_NFSNFEPS* ptr2 = pElements;
			if ((uint)nCount <= 0U)
			{
				return;
			}
			do
			{
				uint num5 = ((num4 < 1412818U) ? num4 : 1412818U);
				uint num6 = num5 * 1520U;
				uint num7 = num6;
				if (Ler(ar, ptr2, num7) != num7)
				{
					break;
				}
				num4 -= num5;
				ptr2 = (tagREG_CTECONSULTACT_RET_PROTCTE_NFSNFEPS*)((long)(int)num6 + (long)ptr2);
			}
			while (num4 > 0U);
			if (num4 == 0U)
			{
				return;
			}
		}
		AfxThrowArchiveException(3, 0);
	}

	/// <summary>
	/// Cancellation records are again 1520 bytes with a cap of 1412818 per chunk.
	/// </summary>
	internal static unsafe void SerializarElementos(CArchive* ar, tagREG_CTECONSULTACT_RET_RETCANCCTE_NFSNFEPS* pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((long)ar + 24L) & 1) == 0)
		{
			uint num = (uint)nCount;
			tagREG_CTECONSULTACT_RET_RETCANCCTE_NFSNFEPS* ptr = pElements;
			if ((uint)nCount > 0U)
			{
				do
				{
					uint num3 = ((num < 1412818U) ? num : 1412818U);
					uint num2 = num3 * 1520U;
					Escrever(ar, ptr, num2);
					num -= num3;
					ptr = (tagREG_CTECONSULTACT_RET_RETCANCCTE_NFSNFEPS*)((long)(int)num2 + (long)ptr);
				}
				while (num > 0U);
			}
			return;
		}
		else
		{
			uint num4 = (uint)nCount;
			tagREG_CTECONSULTACT_RET_RETCANCCTE_NFSNFEPS* ptr2 = pElements;
			if ((uint)nCount <= 0U)
			{
				return;
			}
			do
			{
				uint num5 = ((num4 < 1412818U) ? num4 : 1412818U);
				uint num6 = num5 * 1520U;
				uint num7 = num6;
				if (Ler(ar, ptr2, num7) != num7)
				{
					break;
				}
				num4 -= num5;
				ptr2 = (tagREG_CTECONSULTACT_RET_RETCANCCTE_NFSNFEPS*)((long)(int)num6 + (long)ptr2);
			}
			while (num4 > 0U);
			if (num4 == 0U)
			{
				return;
			}
		}
		AfxThrowArchiveException(3, 0);
	}

	/// <summary>
	/// Handles 6900-byte records. The cap is 311229, since 311229 × 6900 = 2147480100.
	/// </summary>
	internal static unsafe void SerializarElementos(CArchive* ar, tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS* pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((long)ar + 24L) & 1) == 0)
		{
			uint num = (uint)nCount;
			tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS* ptr = pElements;
			if ((uint)nCount > 0U)
			{
				do
				{
					uint num3 = ((num < 311229U) ? num : 311229U);
					uint num2 = num3 * 6900U;
					Escrever(ar, ptr, num2);
					num -= num3;
					ptr = (tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS*)((long)(int)num2 + (long)ptr);
				}
				while (num > 0U);
			}
			return;
		}
		else
		{
			uint num4 = (uint)nCount;
			tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS* ptr2 = pElements;
			if ((uint)nCount <= 0U)
			{
				return;
			}
			do
			{
				uint num5 = ((num4 < 311229U) ? num4 : 311229U);
				uint num6 = num5 * 6900U;
				uint num7 = num6;
				if (Ler(ar, ptr2, num7) != num7)
				{
					break;
				}
				num4 -= num5;
				ptr2 = (tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS*)((long)(int)num6 + (long)ptr2);
			}
			while (num4 > 0U);
			if (num4 == 0U)
			{
				return;
			}
		}
		AfxThrowArchiveException(3, 0);
	}

	/// <summary>
	/// Bytes move in chunks of at most int.MaxValue. Because nCount is an int, any nonnegative
	/// count fits in one chunk.
	/// </summary>
	internal static unsafe void SerializarElementos(CArchive* ar, byte* pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((long)ar + 24L) & 1) == 0)
		{
			uint num = (uint)nCount;
			byte* ptr = pElements;
			if ((uint)nCount > 0U)
			{
				do
				{
					uint num3 = ((num < int.MaxValue) ? num : int.MaxValue);
					Escrever(ar, ptr, num3);
					num -= num3;
					ptr = num3 + ptr;
				}
				while (num > 0U);
			}
			return;
		}
		else
		{
			uint num4 = (uint)nCount;
			byte* ptr2 = pElements;
			if ((uint)nCount <= 0U)
			{
				return;
			}
			do
			{
				uint num5 = ((num4 < int.MaxValue) ? num4 : int.MaxValue);
				uint num6 = num5;
				// A partial read stops the loop with bytes still pending, which leads to the
				// archive exception.
				if (Ler(ar, ptr2, num6) != num6)
				{
					break;
				}
				num4 -= num5;
				ptr2 = num5 + ptr2;
			}
			while (num4 > 0U);
			if (num4 == 0U)
			{
				return;
			}
		}
		AfxThrowArchiveException(3, 0);
	}

	/// <summary>
	/// memmove_s is used rather than memcpy because RemoverElementos, RemoverElementos and RemoverElementos shift elements inside one
	/// buffer, so source and destination overlap. Returns 0 and 80 are taken as success, 12
	/// (ENOMEM) raises a memory exception, and any other code raises an invalid-argument exception.
	/// </summary>
	internal static unsafe void MoverMemoria(void* _S1, uint _S1max, void* _S2, uint _N)
	{
		switch (memmove_s(_S1, _S1max, _S2, _N))
		{
		case 0:
		case 80:
			return;
		case 12:
			AfxThrowMemoryException();
			break;
		}
		AfxThrowInvalidArgException();
	}

	/// <summary>
	/// Forwards to the Win32 CopyFileA and returns its result unchanged: nonzero on success, zero
	/// on failure. A nonzero bFailIfExists makes the copy fail when the target already exists.
	/// </summary>
	internal static unsafe int CopyFile(sbyte* lpExistingFileName, sbyte* lpNewFileName, int bFailIfExists)
	{
		int result = CopyFileA(lpExistingFileName, lpNewFileName, bFailIfExists);
		return result;
	}

	/// <summary>
	/// Frees each CoTaskMem allocation owned by the record and resets its fields. A null pointer is
	/// skipped, each freed pointer is zeroed, and the int stored just before each pointer is set to
	/// 0. A second call therefore finds only zeroed pointers and frees nothing.
	/// </summary>
	internal static unsafe void RELEASE_REG_EVENTOCT_INFEVENTO_NFSNFEPS(tagREG_EVENTOCT_INFEVENTO_NFSNFEPS* pReg)
	{
		int num = *(int*)((long)pReg + 1224L);
		if (num != 0)
		{
			CoTaskMemFree((void*)num);
			*(int*)((long)pReg + 1224L) = 0;
		}
		*(int*)((long)pReg + 1220L) = 0;
		// This is the second top-level buffer, handled the same way as the one at 1224.
		int num2 = *(int*)((long)pReg + 1240L);
		if (num2 != 0)
		{
			CoTaskMemFree((void*)num2);
			*(int*)((long)pReg + 1240L) = 0;
		}
		*(int*)((long)pReg + 1236L) = 0;
		// Offset 1232 holds an array of 316-byte nested records whose count sits at 1228. Each
		// nested record's two buffers are freed before the array itself.
		if (*(int*)((long)pReg + 1232L) != 0)
		{
			int num3 = 0;
			if (0 < *(int*)((long)pReg + 1228L))
			{
				int num4 = 0;
				do
				{
					// num4 is the byte offset of the current nested record and advances by 316 per
					// element.
					tagREG_EVENTOCT_DETEVENTO_CCE_NFSNFEPS* ptr = (tagREG_EVENTOCT_DETEVENTO_CCE_NFSNFEPS*)(num4 + *(int*)((long)pReg + 1232L));
					// Inside each nested record, the pointers at 304 and 312 are paired with the
					// ints at 300 and 308.
					if (*(int*)((long)ptr + 304L) != 0)
					{
						CoTaskMemFree((void*)(*(int*)((long)ptr + 304L)));
						*(int*)((long)ptr + 304L) = 0;
					}
					*(int*)((long)ptr + 300L) = 0;
					int num5 = *(int*)((long)ptr + 312L);
					if (num5 != 0)
					{
						CoTaskMemFree((void*)num5);
						*(int*)((long)ptr + 312L) = 0;
					}
					*(int*)((long)ptr + 308L) = 0;
					num3++;
					num4 += 316;
				}
				while (num3 < *(int*)((long)pReg + 1228L));
			}
			// The array block is freed only after every element's buffers, because those buffers
			// are reached through it.
			CoTaskMemFree((void*)(*(int*)((long)pReg + 1232L)));
			*(int*)((long)pReg + 1232L) = 0;
		}
		*(int*)((long)pReg + 1228L) = 0;
	}
}
