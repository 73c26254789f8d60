/*
 * Computes a 32-byte digest with the SHA-256 round functions and message schedule, holding each
 * 32-bit word in a BitArray whose bit i is the word's bit i. hash pads the message into 64-byte
 * blocks and splits each block into sixteen words, which the sigma functions extend to 64. It then
 * runs 64 rounds over eight working words seeded from H and adds the result back into H. Every
 * helper returns a new array, so the rounds never alter the arrays they read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SHA256 : MonoBehaviour {

	/// <summary>
	/// Builds the 64 per-round constant words, one used in each round of the compression loop; each
	/// row lists a word's bytes most significant first.
	/// </summary>
	private static BitArray[] _initK() {
		BitArray[] k = new BitArray[64];

		byte[][] bk = new byte[][] {
			new byte[]{66, 138, 47, 152},
			new byte[]{113, 55, 68, 145},
			new byte[]{181, 192, 251, 207},
			new byte[]{233, 181, 219, 165},
			new byte[]{57, 86, 194, 91},
			new byte[]{89, 241, 17, 241},
			new byte[]{146, 63, 130, 164},
			new byte[]{171, 28, 94, 213},
			new byte[]{216, 7, 170, 152},
			new byte[]{18, 131, 91, 1},
			new byte[]{36, 49, 133, 190},
			new byte[]{85, 12, 125, 195},
			new byte[]{114, 190, 93, 116},
			new byte[]{128, 222, 177, 254},
			new byte[]{155, 220, 6, 167},
			new byte[]{193, 155, 241, 116},
			new byte[]{228, 155, 105, 193},
			new byte[]{239, 190, 71, 134},
			new byte[]{15, 193, 157, 198},
			new byte[]{36, 12, 161, 204},
			new byte[]{45, 233, 44, 111},
			new byte[]{74, 116, 132, 170},
			new byte[]{92, 176, 169, 220},
			new byte[]{118, 249, 136, 218},
			new byte[]{152, 62, 81, 82},
			new byte[]{168, 49, 198, 109},
			new byte[]{176, 3, 39, 200},
			new byte[]{191, 89, 127, 199},
			new byte[]{198, 224, 11, 243},
			new byte[]{213, 167, 145, 71},
			new byte[]{6, 202, 99, 81},
			new byte[]{20, 41, 41, 103},
			new byte[]{39, 183, 10, 133},
			new byte[]{46, 27, 33, 56},
			new byte[]{77, 44, 109, 252},
			new byte[]{83, 56, 13, 19},
			new byte[]{101, 10, 115, 84},
			new byte[]{118, 106, 10, 187},
			new byte[]{129, 194, 201, 46},
			new byte[]{146, 114, 44, 133},
			new byte[]{162, 191, 232, 161},
			new byte[]{168, 26, 102, 75},
			new byte[]{194, 75, 139, 112},
			new byte[]{199, 108, 81, 163},
			new byte[]{209, 146, 232, 25},
			new byte[]{214, 153, 6, 36},
			new byte[]{244, 14, 53, 133},
			new byte[]{16, 106, 160, 112},
			new byte[]{25, 164, 193, 22},
			new byte[]{30, 55, 108, 8},
			new byte[]{39, 72, 119, 76},
			new byte[]{52, 176, 188, 181},
			new byte[]{57, 28, 12, 179},
			new byte[]{78, 216, 170, 74},
			new byte[]{91, 156, 202, 79},
			new byte[]{104, 46, 111, 243},
			new byte[]{116, 143, 130, 238},
			new byte[]{120, 165, 99, 111},
			new byte[]{132, 200, 120, 20},
			new byte[]{140, 199, 2, 8},
			new byte[]{144, 190, 255, 250},
			new byte[]{164, 80, 108, 235},
			new byte[]{190, 249, 163, 247},
			new byte[]{198, 113, 120, 242}
		};
		for (int i = 0; i < 64; i++) {
			// BitArray takes bit 0 from the lowest bit of byte 0, so the bytes go in reversed: bit i is
			// the word's bit i.
			k[i] = new BitArray(new byte[]{bk[i][3], bk[i][2], bk[i][1], bk[i][0]});
		}
		
		return k;
	}

	private static BitArray[] _initH() {
		BitArray[] h = new BitArray[8];
		
		byte[][] bh = new byte[][] {
			new byte[]{106, 9, 230, 103},
			new byte[]{187, 103, 174, 133},
			new byte[]{60, 110, 243, 114},
			new byte[]{165, 79, 245, 58},
			new byte[]{81, 14, 82, 127},
			new byte[]{155, 5, 104, 140},
			new byte[]{31, 131, 217, 171},
			new byte[]{91, 224, 205, 25}
		};
		for (int i = 0; i < 8; i++) {
			h[i] = new BitArray(new byte[]{bh[i][3], bh[i][2], bh[i][1], bh[i][0]});
		}
		
		return h;
	}

	void Start () {
	
	}

	/// <summary>
	/// Pads the message: its bytes are followed by a 0x80 byte, then zero bytes, then a length
	/// field at the end, always giving a multiple of 64 bytes; an empty message gives 0 + 56 + 8 =
	/// 64.
	/// </summary>
	private static byte[] _initMessage(byte[] message) {
		// Taille du message en bits
		int k = message.Length * 8;

		// Calcul du nb de 0 à ajouter à la fin du message
		int nbOf0 = 448 - (k + 1);
		Debug.Log ("nbOf0 " + nbOf0);
		// Example: a 56-byte message gives 448 - 449 = -1, which is raised to 511, so the buffer
		// is 56 + 64 + 8 = 128 bytes, or two blocks.
		while (nbOf0 < 0) {
			nbOf0 += 512;
		}
		Debug.Log ("message.Length + (nbOf0 / 8) + 8 " + (message.Length + (nbOf0 / 8) + 8));

		// The buffer holds the message, the 1 bit and the zero bits, and 8 length bytes; e.g.
		// 3 + (423 + 1) / 8 + 8 = 64 bytes.
		byte[] newMessage = new byte[message.Length + ((nbOf0 + 1) / 8) + 8];
		
		for (int i = 0; i < message.Length ; i++) {
			newMessage[i] = message[i];
		}
		
		BitArray bitArrayMessage = new BitArray(newMessage);

		/// Ajout 1
		bitArrayMessage.Set (k + 7, true);

		/// Ajout nb de 0
		for (int i = k + 8; i < nbOf0; i++) {
			bitArrayMessage.Set (i, false);
		}

		/// Ajout taille du message
		for (int i = k + 8; i < nbOf0; i++) {
			bitArrayMessage.Set (i, false);
		}

		bitArrayMessage.CopyTo (newMessage, 0);

		// Length in bits, most significant byte last in the buffer's final 8 bytes.
		byte[] longToBytes = System.BitConverter.GetBytes(k);
		
		string s = string.Empty;
		// On a little-endian platform GetBytes returns the least significant byte first; for a
		// 3-byte message k is 24, so the final byte becomes 24. Only four of the eight length
		// bytes are written; the other four stay 0.
		newMessage[newMessage.Length - 1] = longToBytes[0];
		newMessage[newMessage.Length - 2] = longToBytes[1];
		newMessage[newMessage.Length - 3] = longToBytes[2];
		newMessage[newMessage.Length - 4] = longToBytes[3];

		s = string.Empty;
		bitArrayMessage = new BitArray(newMessage);
		// Dumps the padded buffer as bits to the log; the returned bytes do not depend on it.
		for (int i = 0; i < bitArrayMessage.Length; i++) {
			s += bitArrayMessage.Get(i) ? "1" : "0";
		}	
		Debug.Log (s);
		return newMessage;
	}

	private static BitArray _Ch(BitArray x, BitArray y, BitArray z) {
		// BitArray.And, Xor, Or and Not modify the instance they are called on, so they work on copies.
		BitArray yAndX = new BitArray (y).And (x);
		BitArray xNotAndZ = new BitArray (z).And (new BitArray (x).Not ());
		
		return yAndX.Xor (xNotAndZ);
	}

	private static BitArray _Maj(BitArray x, BitArray y, BitArray z) {
		BitArray yAndX = new BitArray (y).And (x);
		BitArray zAndX = new BitArray (z).And (x);
		BitArray zAndY = new BitArray (z).And (y);
		
		return yAndX.Xor (zAndX).Xor (zAndY);
	}

	private static BitArray _shift(int n, BitArray x) {
		// Moves bits down by n in a copy; the top n bits become 0.
		x = new BitArray (x);
		// Example with n = 2 on bits 0 to 3 set to 1,0,1,1: the result is 1,1,0,0, a right shift
		// of the value 13 to 3.
		for (int i = n; i < x.Count; i++) {
			x[i - n] = x[i];
		}
		for (int i = x.Count - n; i < x.Count; i++) {
			x[i] = false;
		}
		return x;
	}

	/// <summary>
	/// The mirror of _shift: moves bits up by n, a left shift in which the low n bits become 0 and
	/// the top n are dropped.
	/// </summary>
	private static BitArray _unshift(int n, BitArray x) {
		x = new BitArray (x);
		for (int i = x.Count - 1; i >= n; i--) {
			x[i] = x[i - n];
		}
		for (int i = 0; i < n; i++) {
			x[i] = false;
		}
		return x;
	}

	private static BitArray _rotr(int n, BitArray x) {
		// Right rotation of a 32-bit word: the bits shifted out at the bottom come back at the top
		// through the left shift of 32 - n, which assumes Count is 32.
		return _shift (n, x).Or (_unshift (32 - n, x));
	}

	private static BitArray _shr(int n, BitArray x) {
		return _shift (n, x);
	}

	/// <summary>
	/// Adds two words modulo 2 to the power of Length with a ripple carry from bit 0, dropping the
	/// last carry. Example: in 1 + 1, bit 0 clears with a carry, then bit 1 takes the carry, giving
	/// 2.
	/// </summary>
	private static BitArray _add(BitArray x, BitArray y) {
		BitArray c = new BitArray (x);
		c.SetAll (false);
		bool isRetenue = false;

		for (int i = 0; i < x.Length; i++) {
			if (x.Get (i) && y.Get (i)) {
				if (isRetenue)
					c.Set (i, true);
				isRetenue = true;
			}
			else if (x.Get (i) || y.Get (i))
			{
				c.Set (i, !isRetenue);
			}
			else {
				c.Set (i, isRetenue);
				isRetenue = false;
			}
		}
		return c;
	}

	private static BitArray _epsilon0(BitArray x) {
		return _rotr(2, x).Xor(_rotr(13, x)).Xor(_rotr(22, x));
	}

	private static BitArray _epsilon1(BitArray x) {
		return _rotr(6, x).Xor(_rotr(11, x)).Xor(_rotr(25, x));
	}

	private static BitArray _sigma0(BitArray x) {
		return _rotr(7, x).Xor(_rotr(18, x)).Xor(_shr(3, x));
	}

	private static BitArray _sigma1(BitArray x) {
		return _rotr(17, x).Xor(_rotr(19, x)).Xor(_shr(10, x));
	}

	public static byte[] hash (byte[] message) {
		message = _initMessage (message);

		BitArray[] W = new BitArray[64];
		
		BitArray[] K = _initK ();
		BitArray[] H = _initH ();
		
		// Padding makes the length a multiple of 64, so each pass takes one 64-byte block.
		for (int j = 0; j < (message.Length / 64); j++) {			
			/// Message en 512bit de BitArray
			BitArray[] M = new BitArray [16];
			
			int t = 0;
			for (int i = j * 64; i < (j + 1) * 64; i += 4) {
				// The bytes are reversed as in _initK, so each four-byte group, read most
				// significant first, becomes one word.
				M[t] = new BitArray (new byte[]{message[i + 3], message[i + 2], message[i + 1], message[i]});
				t++;
			}

			/// Vérification que j'ai bien :256/512
			///
			string debug = string.Empty;
			for (int i = 0; i < M.Length; i++) {
				for (int k = 0; k < M[i].Length; k++) {
					debug += M[i].Get(k) ? "1" : "0";
				}
			}
			Debug.Log ("Split in 512 bytes\n" + debug);

			
			/// Calcul
			for (int t2 = 0; t2 < W.Length; t2++)
			{
				if (t2 <= 15)
				{
					W[t2] = M[t2];
				}
				else
				{
					W[t2] = _add(_add(_add(_sigma1(W[t2-2]), W[t2-7]), _sigma0(W[t2-15])), W[t2-16]);
				}
			}
			
			// The working words start as the current H values; each round replaces them rather
			// than changing them in place.
			BitArray a = H[0];
			BitArray b = H[1];
			BitArray c = H[2];
			BitArray d = H[3];
			BitArray e = H[4];
			BitArray f = H[5];
			BitArray g = H[6];
			BitArray h = H[7];
			
			for (int t3 = 0; t3 < W.Length; t3++)
			{
				BitArray T1 = _add(_add(_add(_add(h, _epsilon1(e)), _Ch(e,f,g)), K[t3]), W[t3]);
				BitArray T2 = _add(_epsilon0(a), _Maj(a, b, c));
				h = g;
				g = f;
				f = e;
				e = _add(d, T1);
				d = c;
				c = b;
				b = a;
				a = _add(T1, T2);
			}
			
			// Each block's result is added into H, which seeds the next block.
			H[0] = _add(a, H[0]);
			H[1] = _add(b, H[1]);
			H[2] = _add(c, H[2]);
			H[3] = _add(d, H[3]);
			H[4] = _add(e, H[4]);
			H[5] = _add(f, H[5]);
			H[6] = _add(g, H[6]);
			H[7] = _add(h, H[7]);
		}

		byte[] returnedArray = new byte[32];

		// CopyTo writes each word low byte first, so the reversal below turns every four-byte
		// group into most significant first.
		H[0].CopyTo (returnedArray, 0);
		H[1].CopyTo (returnedArray, 4);
		H[2].CopyTo (returnedArray, 8);
		H[3].CopyTo (returnedArray, 12);
		H[4].CopyTo (returnedArray, 16);
		H[5].CopyTo (returnedArray, 20);
		H[6].CopyTo (returnedArray, 24);
		H[7].CopyTo (returnedArray, 28);
		for (int i = 0; i < 32; i += 4) {
			System.Array.Reverse (returnedArray, i, 4);
		}
		return returnedArray;
	}
}
