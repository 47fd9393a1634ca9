using System;
using System.Globalization;
using System.IO;
using System.Net.Mime;
using System.Text;

namespace ELTADEX.DravaRel {
  /// <summary>
  /// Provides extended conversion methods for various encodings
  /// </summary>
  public static class ConvertEx {
    private static byte[] NewLineBytes = Encoding.ASCII.GetBytes(Environment.NewLine);
    
    /// <summary>
    /// Converts a MIME Quoted-Printable string to an array of bytes
    /// </summary>
    /// <param name="q">Quoted-Printable string to convert</param>
    /// <returns>Array of bytes converted from the Quoted-Printable string</returns>
    public static byte[] FromQuotedPrintable(string q) {
      MemoryStream output = new MemoryStream();
      // Soft line breaks are removed first so wrapped text joins up, but only in the "=\r\n" form.
      q = q.Replace("=\r\n", "");
      for (int i=0; i<q.Length; i++) if (q[i] == '=') {
        // An escape needs two more characters after '='; otherwise the '=' is kept as a literal.
        if (i < q.Length - 2) {
          try {
            // For example, "=3D" becomes byte 0x3D, and the loop then skips the two hex digits.
            output.WriteByte(byte.Parse(q.Substring(i + 1, 2), NumberStyles.HexNumber));
            i += 2;
          } catch (FormatException) {
            // If the two characters are not hex, only the '=' is written and they are read again
            // as ordinary text.
            output.WriteByte((byte)q[i]);
          }
        } else {
          output.WriteByte((byte)q[i]);
        }
      } else if (q[i] == '_') {
        output.WriteByte((byte)' ');
      } else {
        byte b = (byte)q[i];
        // Only printable ASCII and tab are kept. Other control characters are dropped, including a
        // bare LF.
        if ((b < 127 && b > 31) || (b == 9)) {
          output.WriteByte(b);
        } else if (b == 13 && i < q.Length - 1 && q[i + 1] == '\n') {
          output.Write(NewLineBytes, 0, NewLineBytes.Length);
        }
      }
      return output.ToArray();
    }
    
    /// <summary>
    /// Converts a value embedded in a MIME header line to its ordinary string representation
    /// </summary>
    /// <param name="value">Value read from the MIME header line</param>
    /// <returns>String representing the value</returns>
    /// <exception cref="FormatException">Value is not in the required format</exception>
    public static string FromHeaderValue(string value) {
      if (value == null) return null;
      // ContentType.Name decodes the value stored as the "name" parameter, so parsing is left to
      // that class.
      ContentType t = new ContentType();
      t.Parameters["name"] = value;
      return t.Name;
    }
    
    /// <summary>
    /// Converts a byte to a human-readable string
    /// </summary>
    /// <param name="b">Byte to convert</param>
    /// <returns>Human-readable string</returns>
    public static string ToReadable(byte b) {
      // The result is always a single character. Bytes above 127 and 0 are shown as a dot, 7 as a
      // space, and LF and CR as control pictures.
      if (b > 127) return "·";
      switch (b) {
        case 0: return "·";
        case 7: return " ";
        case 10: return "␊";
        case 13: return "␍";
        // The remaining control codes use the code page 437 glyphs. Byte 127 and printable ASCII
        // fall through to the character itself.
        case 1: return "☺";
        case 2: return "☻";
        case 3: return "♥";
        case 4: return "♦";
        case 5: return "♣";
        case 6: return "♠";
        case 8: return "◘";
        case 9: return "○";
        case 11: return "♂";
        case 12: return "♀";
        case 14: return "♫";
        case 15: return "☼";
        case 16: return "►";
        case 17: return "◄";
        case 18: return "↕";
        case 19: return "‼";
        case 20: return "¶";
        case 21: return "§";
        case 22: return "▬";
        case 23: return "↨";
        case 24: return "↑";
        case 25: return "↓";
        case 26: return "→";
        case 27: return "←";
        case 28: return "∟";
        case 29: return "↔";
        case 30: return "▲";
        case 31: return "▼";
        default: return ((char)b).ToString();
      }
    }
  }
}
