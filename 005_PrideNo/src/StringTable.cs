/*
 * Serves 355 strings from one shared UTF-8 byte array, each through its own static accessor that
 * decodes a fixed byte range on first use and keeps the result. The accessors share two static
 * arrays: bytes holds the encoded text laid end to end, and cell holds one cached string per
 * accessor, indexed in declaration order. Nothing in this class allocates or fills either array,
 * so both must be assigned before any accessor runs. Ranges are contiguous from offset 0 to 15366,
 * so bytes needs at least 15366 entries and cell at least 355 slots.
 */
using System.Runtime.InteropServices;
using System.Text;
namespace PrideNo {
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal partial class StringTable {
/// <summary>
/// Encoded text for every accessor, stored back to back with no separators or length prefixes; the
/// only record of where one entry ends is the offset and count literals inside each method.
/// Inserting, removing or resizing one entry shifts the start of every later entry, so all
/// following offsets must move by the same amount. The field is internal and not readonly, so any
/// code in the assembly can replace it, but slots already filled in cell keep the text decoded from
/// the earlier array.
/// </summary>
internal static byte[] bytes;
/// <summary>
/// Decoded-string cache with one slot per accessor: slot n belongs to the n-th method in
/// declaration order, from 0 for A up to 354 for DV. A null slot means not yet decoded, and a
/// filled slot is returned unchanged. Each accessor reads its slot before it touches bytes, so a
/// null array fails with NullReferenceException and an array shorter than 355 fails with
/// IndexOutOfRangeException on the higher slots. Assigning a fresh array clears every cached string
/// at once.
/// </summary>
internal static string[] cell;

/// <summary>
/// Lazy decode with caching, the pattern every accessor repeats: read the slot into k, decode only
/// when it is null, store, and return k. For A the first call decodes bytes 0 to 4, five bytes.
/// Later calls skip GetString, which would allocate a new string each time, and return the stored
/// instance. Because GetString never returns null, a slot is written once and then stays filled
/// unless cell itself is replaced.
/// </summary>
public static string A() {string k=cell[0];if(k == null){k = Encoding.UTF8.GetString(bytes, 0, 5);cell[0]=k;}return k;}

/// <summary>
/// Counts are in bytes, not characters. a() takes the two bytes at 5 and 6; that is two characters
/// if both are ASCII, but one if they form a single two-byte UTF-8 sequence. Each range must start
/// and end on a sequence boundary. A split sequence does not throw: Encoding.UTF8 uses a
/// replacement fallback and yields U+FFFD in its place.
/// </summary>
public static string a() {string k=cell[1];if(k == null){k = Encoding.UTF8.GetString(bytes, 5, 2);cell[1]=k;}return k;}

/// <summary>
/// Offsets are the running sum of earlier counts. A takes 5 bytes from 0 and a takes 2 from 5, so B
/// begins at 5 + 2 = 7 and takes 5, ending just before 12, where b() begins.
/// </summary>
public static string B() {string k=cell[2];if(k == null){k = Encoding.UTF8.GetString(bytes, 7, 5);cell[2]=k;}return k;}

/// <summary>
/// Slot numbers follow declaration order, not the letter: b is the fourth method and so owns slot
/// 3. If two methods shared one slot number, whichever ran first would fill the cache for both. The
/// other would then return the wrong text without any error.
/// </summary>
public static string b() {string k=cell[3];if(k == null){k = Encoding.UTF8.GetString(bytes, 12, 6);cell[3]=k;}return k;}

/// <summary>
/// Covers bytes 18 to 30, thirteen bytes. Offset plus count here is 18 + 13 = 31, the start of c()
/// below. Every adjacent pair of accessors keeps this equality, which gives a quick check after any
/// edit to the literals.
/// </summary>
public static string C() {string k=cell[4];if(k == null){k = Encoding.UTF8.GetString(bytes, 18, 13);cell[4]=k;}return k;}

public static string c() {string k=cell[5];if(k == null){k = Encoding.UTF8.GetString(bytes, 31, 9);cell[5]=k;}return k;}

public static string D() {string k=cell[6];if(k == null){k = Encoding.UTF8.GetString(bytes, 40, 13);cell[6]=k;}return k;}

/// <summary>
/// If GetString throws, for instance because bytes is null or too short, the exception leaves
/// before the store, so slot 7 stays null. The next call to d() tries the decode again instead of
/// returning a half-built value. Here the range is 53 plus 21, which needs bytes.Length of at least
/// 74.
/// </summary>
public static string d() {string k=cell[7];if(k == null){k = Encoding.UTF8.GetString(bytes, 53, 21);cell[7]=k;}return k;}

public static string E() {string k=cell[8];if(k == null){k = Encoding.UTF8.GetString(bytes, 74, 15);cell[8]=k;}return k;}

public static string e() {string k=cell[9];if(k == null){k = Encoding.UTF8.GetString(bytes, 89, 14);cell[9]=k;}return k;}

/// <summary>
/// Four bytes from 103, ending before 107. Short entries decode as quickly as long ones after the
/// first call, because every later call returns the stored slot.
/// </summary>
public static string F() {string k=cell[10];if(k == null){k = Encoding.UTF8.GetString(bytes, 103, 4);cell[10]=k;}return k;}

public static string f() {string k=cell[11];if(k == null){k = Encoding.UTF8.GetString(bytes, 107, 11);cell[11]=k;}return k;}

public static string G() {string k=cell[12];if(k == null){k = Encoding.UTF8.GetString(bytes, 118, 9);cell[12]=k;}return k;}

public static string g() {string k=cell[13];if(k == null){k = Encoding.UTF8.GetString(bytes, 127, 8);cell[13]=k;}return k;}

public static string H() {string k=cell[14];if(k == null){k = Encoding.UTF8.GetString(bytes, 135, 8);cell[14]=k;}return k;}

/// <summary>
/// Slot 15 and bytes 143 to 150. No accessor calls another, so the methods may be called in any
/// order and any subset of slots may be filled at a time. The only ordering rule is that both
/// arrays must be in place before the first call.
/// </summary>
public static string h() {string k=cell[15];if(k == null){k = Encoding.UTF8.GetString(bytes, 143, 8);cell[15]=k;}return k;}

public static string I() {string k=cell[16];if(k == null){k = Encoding.UTF8.GetString(bytes, 151, 10);cell[16]=k;}return k;}

public static string i() {string k=cell[17];if(k == null){k = Encoding.UTF8.GetString(bytes, 161, 12);cell[17]=k;}return k;}

public static string J() {string k=cell[18];if(k == null){k = Encoding.UTF8.GetString(bytes, 173, 7);cell[18]=k;}return k;}

public static string j() {string k=cell[19];if(k == null){k = Encoding.UTF8.GetString(bytes, 180, 7);cell[19]=k;}return k;}

public static string K() {string k=cell[20];if(k == null){k = Encoding.UTF8.GetString(bytes, 187, 16);cell[20]=k;}return k;}

/// <summary>
/// Inside this method the local k shares the method's name. C# allows this, and within the body k
/// means the string. Referring to the method here would need a qualified name such as
/// StringTable.k. Range: 11 bytes from 203, ending at 214, where L() starts.
/// </summary>
public static string k() {string k=cell[21];if(k == null){k = Encoding.UTF8.GetString(bytes, 203, 11);cell[21]=k;}return k;}

public static string L() {string k=cell[22];if(k == null){k = Encoding.UTF8.GetString(bytes, 214, 18);cell[22]=k;}return k;}

public static string l() {string k=cell[23];if(k == null){k = Encoding.UTF8.GetString(bytes, 232, 7);cell[23]=k;}return k;}

public static string M() {string k=cell[24];if(k == null){k = Encoding.UTF8.GetString(bytes, 239, 11);cell[24]=k;}return k;}

public static string m() {string k=cell[25];if(k == null){k = Encoding.UTF8.GetString(bytes, 250, 10);cell[25]=k;}return k;}

public static string N() {string k=cell[26];if(k == null){k = Encoding.UTF8.GetString(bytes, 260, 11);cell[26]=k;}return k;}

public static string n() {string k=cell[27];if(k == null){k = Encoding.UTF8.GetString(bytes, 271, 10);cell[27]=k;}return k;}

public static string O() {string k=cell[28];if(k == null){k = Encoding.UTF8.GetString(bytes, 281, 11);cell[28]=k;}return k;}

public static string o() {string k=cell[29];if(k == null){k = Encoding.UTF8.GetString(bytes, 292, 10);cell[29]=k;}return k;}

public static string P() {string k=cell[30];if(k == null){k = Encoding.UTF8.GetString(bytes, 302, 12);cell[30]=k;}return k;}

public static string p() {string k=cell[31];if(k == null){k = Encoding.UTF8.GetString(bytes, 314, 8);cell[31]=k;}return k;}

public static string Q() {string k=cell[32];if(k == null){k = Encoding.UTF8.GetString(bytes, 322, 12);cell[32]=k;}return k;}

public static string q() {string k=cell[33];if(k == null){k = Encoding.UTF8.GetString(bytes, 334, 14);cell[33]=k;}return k;}

public static string R() {string k=cell[34];if(k == null){k = Encoding.UTF8.GetString(bytes, 348, 15);cell[34]=k;}return k;}

public static string r() {string k=cell[35];if(k == null){k = Encoding.UTF8.GetString(bytes, 363, 10);cell[35]=k;}return k;}

public static string S() {string k=cell[36];if(k == null){k = Encoding.UTF8.GetString(bytes, 373, 17);cell[36]=k;}return k;}

public static string s() {string k=cell[37];if(k == null){k = Encoding.UTF8.GetString(bytes, 390, 4);cell[37]=k;}return k;}

/// <summary>
/// Three bytes, one of the two smallest counts in the table (Bu also takes three). Depending on the
/// bytes, that is three ASCII characters, one three-byte sequence, or one two-byte sequence plus
/// one ASCII character. Its range 394 to 396 is followed by t() at 397.
/// </summary>
public static string T() {string k=cell[38];if(k == null){k = Encoding.UTF8.GetString(bytes, 394, 3);cell[38]=k;}return k;}

public static string t() {string k=cell[39];if(k == null){k = Encoding.UTF8.GetString(bytes, 397, 4);cell[39]=k;}return k;}

public static string U() {string k=cell[40];if(k == null){k = Encoding.UTF8.GetString(bytes, 401, 8);cell[40]=k;}return k;}

public static string u() {string k=cell[41];if(k == null){k = Encoding.UTF8.GetString(bytes, 409, 13);cell[41]=k;}return k;}

public static string V() {string k=cell[42];if(k == null){k = Encoding.UTF8.GetString(bytes, 422, 11);cell[42]=k;}return k;}

public static string v() {string k=cell[43];if(k == null){k = Encoding.UTF8.GetString(bytes, 433, 13);cell[43]=k;}return k;}

public static string W() {string k=cell[44];if(k == null){k = Encoding.UTF8.GetString(bytes, 446, 7);cell[44]=k;}return k;}

public static string w() {string k=cell[45];if(k == null){k = Encoding.UTF8.GetString(bytes, 453, 4);cell[45]=k;}return k;}

public static string X() {string k=cell[46];if(k == null){k = Encoding.UTF8.GetString(bytes, 457, 4);cell[46]=k;}return k;}

public static string x() {string k=cell[47];if(k == null){k = Encoding.UTF8.GetString(bytes, 461, 8);cell[47]=k;}return k;}

public static string Y() {string k=cell[48];if(k == null){k = Encoding.UTF8.GetString(bytes, 469, 10);cell[48]=k;}return k;}

public static string y() {string k=cell[49];if(k == null){k = Encoding.UTF8.GetString(bytes, 479, 10);cell[49]=k;}return k;}

public static string Z() {string k=cell[50];if(k == null){k = Encoding.UTF8.GetString(bytes, 489, 11);cell[50]=k;}return k;}

/// <summary>
/// The last single-letter accessor, slot 51. The names so far alternate upper- and lower-case
/// letters A, a, B, b through Z, z, which gives 52 methods for slots 0 to 51. Its range ends at 500
/// + 10 = 510.
/// </summary>
public static string z() {string k=cell[51];if(k == null){k = Encoding.UTF8.GetString(bytes, 500, 10);cell[51]=k;}return k;}

/// <summary>
/// First two-letter name, slot 52, starting at 510 where z() stopped. From here the second letter
/// runs through the same upper/lower alternation as before, with a leading a, so aA to az covers
/// slots 52 to 103.
/// </summary>
public static string aA() {string k=cell[52];if(k == null){k = Encoding.UTF8.GetString(bytes, 510, 10);cell[52]=k;}return k;}

/// <summary>
/// Sixteen bytes from 520. A cached call does not check that bytes still matches the slot, so
/// changing bytes in place after this call leaves aa() returning the old text until slot 53 is
/// cleared.
/// </summary>
public static string aa() {string k=cell[53];if(k == null){k = Encoding.UTF8.GetString(bytes, 520, 16);cell[53]=k;}return k;}

public static string aB() {string k=cell[54];if(k == null){k = Encoding.UTF8.GetString(bytes, 536, 17);cell[54]=k;}return k;}

public static string ab() {string k=cell[55];if(k == null){k = Encoding.UTF8.GetString(bytes, 553, 18);cell[55]=k;}return k;}

public static string aC() {string k=cell[56];if(k == null){k = Encoding.UTF8.GetString(bytes, 571, 6);cell[56]=k;}return k;}

public static string ac() {string k=cell[57];if(k == null){k = Encoding.UTF8.GetString(bytes, 577, 8);cell[57]=k;}return k;}

public static string aD() {string k=cell[58];if(k == null){k = Encoding.UTF8.GetString(bytes, 585, 6);cell[58]=k;}return k;}

public static string ad() {string k=cell[59];if(k == null){k = Encoding.UTF8.GetString(bytes, 591, 8);cell[59]=k;}return k;}

public static string aE() {string k=cell[60];if(k == null){k = Encoding.UTF8.GetString(bytes, 599, 5);cell[60]=k;}return k;}

public static string ae() {string k=cell[61];if(k == null){k = Encoding.UTF8.GetString(bytes, 604, 10);cell[61]=k;}return k;}

public static string aF() {string k=cell[62];if(k == null){k = Encoding.UTF8.GetString(bytes, 614, 17);cell[62]=k;}return k;}

public static string af() {string k=cell[63];if(k == null){k = Encoding.UTF8.GetString(bytes, 631, 16);cell[63]=k;}return k;}

public static string aG() {string k=cell[64];if(k == null){k = Encoding.UTF8.GetString(bytes, 647, 5);cell[64]=k;}return k;}

public static string ag() {string k=cell[65];if(k == null){k = Encoding.UTF8.GetString(bytes, 652, 5);cell[65]=k;}return k;}

public static string aH() {string k=cell[66];if(k == null){k = Encoding.UTF8.GetString(bytes, 657, 5);cell[66]=k;}return k;}

public static string ah() {string k=cell[67];if(k == null){k = Encoding.UTF8.GetString(bytes, 662, 4);cell[67]=k;}return k;}

public static string aI() {string k=cell[68];if(k == null){k = Encoding.UTF8.GetString(bytes, 666, 15);cell[68]=k;}return k;}

public static string ai() {string k=cell[69];if(k == null){k = Encoding.UTF8.GetString(bytes, 681, 13);cell[69]=k;}return k;}

public static string aJ() {string k=cell[70];if(k == null){k = Encoding.UTF8.GetString(bytes, 694, 13);cell[70]=k;}return k;}

public static string aj() {string k=cell[71];if(k == null){k = Encoding.UTF8.GetString(bytes, 707, 19);cell[71]=k;}return k;}

public static string aK() {string k=cell[72];if(k == null){k = Encoding.UTF8.GetString(bytes, 726, 15);cell[72]=k;}return k;}

public static string ak() {string k=cell[73];if(k == null){k = Encoding.UTF8.GetString(bytes, 741, 20);cell[73]=k;}return k;}

public static string aL() {string k=cell[74];if(k == null){k = Encoding.UTF8.GetString(bytes, 761, 13);cell[74]=k;}return k;}

public static string al() {string k=cell[75];if(k == null){k = Encoding.UTF8.GetString(bytes, 774, 16);cell[75]=k;}return k;}

public static string aM() {string k=cell[76];if(k == null){k = Encoding.UTF8.GetString(bytes, 790, 17);cell[76]=k;}return k;}

public static string am() {string k=cell[77];if(k == null){k = Encoding.UTF8.GetString(bytes, 807, 15);cell[77]=k;}return k;}

public static string aN() {string k=cell[78];if(k == null){k = Encoding.UTF8.GetString(bytes, 822, 13);cell[78]=k;}return k;}

public static string an() {string k=cell[79];if(k == null){k = Encoding.UTF8.GetString(bytes, 835, 12);cell[79]=k;}return k;}

public static string aO() {string k=cell[80];if(k == null){k = Encoding.UTF8.GetString(bytes, 847, 13);cell[80]=k;}return k;}

public static string ao() {string k=cell[81];if(k == null){k = Encoding.UTF8.GetString(bytes, 860, 11);cell[81]=k;}return k;}

public static string aP() {string k=cell[82];if(k == null){k = Encoding.UTF8.GetString(bytes, 871, 7);cell[82]=k;}return k;}

public static string ap() {string k=cell[83];if(k == null){k = Encoding.UTF8.GetString(bytes, 878, 17);cell[83]=k;}return k;}

public static string aQ() {string k=cell[84];if(k == null){k = Encoding.UTF8.GetString(bytes, 895, 11);cell[84]=k;}return k;}

public static string aq() {string k=cell[85];if(k == null){k = Encoding.UTF8.GetString(bytes, 906, 11);cell[85]=k;}return k;}

public static string aR() {string k=cell[86];if(k == null){k = Encoding.UTF8.GetString(bytes, 917, 12);cell[86]=k;}return k;}

public static string ar() {string k=cell[87];if(k == null){k = Encoding.UTF8.GetString(bytes, 929, 15);cell[87]=k;}return k;}

public static string aS() {string k=cell[88];if(k == null){k = Encoding.UTF8.GetString(bytes, 944, 18);cell[88]=k;}return k;}

/// <summary>
/// Declared with the @ prefix because as is a C# keyword. The prefix is not part of the name, and
/// callers write StringTable.@as(). Slot 89 covers 17 bytes from 962, ending at 979 where aT()
/// begins.
/// </summary>
public static string @as() {string k=cell[89];if(k == null){k = Encoding.UTF8.GetString(bytes, 962, 17);cell[89]=k;}return k;}

public static string aT() {string k=cell[90];if(k == null){k = Encoding.UTF8.GetString(bytes, 979, 17);cell[90]=k;}return k;}

public static string at() {string k=cell[91];if(k == null){k = Encoding.UTF8.GetString(bytes, 996, 14);cell[91]=k;}return k;}

public static string aU() {string k=cell[92];if(k == null){k = Encoding.UTF8.GetString(bytes, 1010, 11);cell[92]=k;}return k;}

public static string au() {string k=cell[93];if(k == null){k = Encoding.UTF8.GetString(bytes, 1021, 10);cell[93]=k;}return k;}

public static string aV() {string k=cell[94];if(k == null){k = Encoding.UTF8.GetString(bytes, 1031, 12);cell[94]=k;}return k;}

public static string av() {string k=cell[95];if(k == null){k = Encoding.UTF8.GetString(bytes, 1043, 10);cell[95]=k;}return k;}

public static string aW() {string k=cell[96];if(k == null){k = Encoding.UTF8.GetString(bytes, 1053, 10);cell[96]=k;}return k;}

/// <summary>
/// Twenty-four bytes from 1063, the longest range up to this point. Ranges grow and shrink freely,
/// and nothing in the accessors depends on their length beyond the bytes array being long enough
/// for offset plus count.
/// </summary>
public static string aw() {string k=cell[97];if(k == null){k = Encoding.UTF8.GetString(bytes, 1063, 24);cell[97]=k;}return k;}

public static string aX() {string k=cell[98];if(k == null){k = Encoding.UTF8.GetString(bytes, 1087, 12);cell[98]=k;}return k;}

public static string ax() {string k=cell[99];if(k == null){k = Encoding.UTF8.GetString(bytes, 1099, 10);cell[99]=k;}return k;}

public static string aY() {string k=cell[100];if(k == null){k = Encoding.UTF8.GetString(bytes, 1109, 15);cell[100]=k;}return k;}

public static string ay() {string k=cell[101];if(k == null){k = Encoding.UTF8.GetString(bytes, 1124, 11);cell[101]=k;}return k;}

public static string aZ() {string k=cell[102];if(k == null){k = Encoding.UTF8.GetString(bytes, 1135, 5);cell[102]=k;}return k;}

/// <summary>
/// Last accessor with the leading a, slot 103, nine bytes from 1140. The next block begins with BA
/// at slot 104 and offset 1149.
/// </summary>
public static string az() {string k=cell[103];if(k == null){k = Encoding.UTF8.GetString(bytes, 1140, 9);cell[103]=k;}return k;}

/// <summary>
/// Starts the block with leading B, slots 104 to 155, using the same upper/lower alternation in the
/// second letter. Twelve bytes from 1149.
/// </summary>
public static string BA() {string k=cell[104];if(k == null){k = Encoding.UTF8.GetString(bytes, 1149, 12);cell[104]=k;}return k;}

public static string Ba() {string k=cell[105];if(k == null){k = Encoding.UTF8.GetString(bytes, 1161, 7);cell[105]=k;}return k;}

public static string BB() {string k=cell[106];if(k == null){k = Encoding.UTF8.GetString(bytes, 1168, 21);cell[106]=k;}return k;}

public static string Bb() {string k=cell[107];if(k == null){k = Encoding.UTF8.GetString(bytes, 1189, 29);cell[107]=k;}return k;}

/// <summary>
/// Thirty-seven bytes from 1218, ending at 1255. Bc() then starts exactly at 1255, so the two
/// ranges neither overlap nor leave a gap.
/// </summary>
public static string BC() {string k=cell[108];if(k == null){k = Encoding.UTF8.GetString(bytes, 1218, 37);cell[108]=k;}return k;}

public static string Bc() {string k=cell[109];if(k == null){k = Encoding.UTF8.GetString(bytes, 1255, 36);cell[109]=k;}return k;}

public static string BD() {string k=cell[110];if(k == null){k = Encoding.UTF8.GetString(bytes, 1291, 8);cell[110]=k;}return k;}

public static string Bd() {string k=cell[111];if(k == null){k = Encoding.UTF8.GetString(bytes, 1299, 15);cell[111]=k;}return k;}

public static string BE() {string k=cell[112];if(k == null){k = Encoding.UTF8.GetString(bytes, 1314, 15);cell[112]=k;}return k;}

public static string Be() {string k=cell[113];if(k == null){k = Encoding.UTF8.GetString(bytes, 1329, 11);cell[113]=k;}return k;}

public static string BF() {string k=cell[114];if(k == null){k = Encoding.UTF8.GetString(bytes, 1340, 12);cell[114]=k;}return k;}

public static string Bf() {string k=cell[115];if(k == null){k = Encoding.UTF8.GetString(bytes, 1352, 12);cell[115]=k;}return k;}

public static string BG() {string k=cell[116];if(k == null){k = Encoding.UTF8.GetString(bytes, 1364, 14);cell[116]=k;}return k;}

public static string Bg() {string k=cell[117];if(k == null){k = Encoding.UTF8.GetString(bytes, 1378, 21);cell[117]=k;}return k;}

public static string BH() {string k=cell[118];if(k == null){k = Encoding.UTF8.GetString(bytes, 1399, 24);cell[118]=k;}return k;}

public static string Bh() {string k=cell[119];if(k == null){k = Encoding.UTF8.GetString(bytes, 1423, 20);cell[119]=k;}return k;}

public static string BI() {string k=cell[120];if(k == null){k = Encoding.UTF8.GetString(bytes, 1443, 26);cell[120]=k;}return k;}

public static string Bi() {string k=cell[121];if(k == null){k = Encoding.UTF8.GetString(bytes, 1469, 20);cell[121]=k;}return k;}

public static string BJ() {string k=cell[122];if(k == null){k = Encoding.UTF8.GetString(bytes, 1489, 28);cell[122]=k;}return k;}

public static string Bj() {string k=cell[123];if(k == null){k = Encoding.UTF8.GetString(bytes, 1517, 29);cell[123]=k;}return k;}

public static string BK() {string k=cell[124];if(k == null){k = Encoding.UTF8.GetString(bytes, 1546, 22);cell[124]=k;}return k;}

public static string Bk() {string k=cell[125];if(k == null){k = Encoding.UTF8.GetString(bytes, 1568, 25);cell[125]=k;}return k;}

public static string BL() {string k=cell[126];if(k == null){k = Encoding.UTF8.GetString(bytes, 1593, 26);cell[126]=k;}return k;}

public static string Bl() {string k=cell[127];if(k == null){k = Encoding.UTF8.GetString(bytes, 1619, 21);cell[127]=k;}return k;}

public static string BM() {string k=cell[128];if(k == null){k = Encoding.UTF8.GetString(bytes, 1640, 22);cell[128]=k;}return k;}

public static string Bm() {string k=cell[129];if(k == null){k = Encoding.UTF8.GetString(bytes, 1662, 29);cell[129]=k;}return k;}

public static string BN() {string k=cell[130];if(k == null){k = Encoding.UTF8.GetString(bytes, 1691, 23);cell[130]=k;}return k;}

public static string Bn() {string k=cell[131];if(k == null){k = Encoding.UTF8.GetString(bytes, 1714, 24);cell[131]=k;}return k;}

public static string BO() {string k=cell[132];if(k == null){k = Encoding.UTF8.GetString(bytes, 1738, 7);cell[132]=k;}return k;}

public static string Bo() {string k=cell[133];if(k == null){k = Encoding.UTF8.GetString(bytes, 1745, 13);cell[133]=k;}return k;}

public static string BP() {string k=cell[134];if(k == null){k = Encoding.UTF8.GetString(bytes, 1758, 12);cell[134]=k;}return k;}

public static string Bp() {string k=cell[135];if(k == null){k = Encoding.UTF8.GetString(bytes, 1770, 5);cell[135]=k;}return k;}

public static string BQ() {string k=cell[136];if(k == null){k = Encoding.UTF8.GetString(bytes, 1775, 12);cell[136]=k;}return k;}

public static string Bq() {string k=cell[137];if(k == null){k = Encoding.UTF8.GetString(bytes, 1787, 19);cell[137]=k;}return k;}

public static string BR() {string k=cell[138];if(k == null){k = Encoding.UTF8.GetString(bytes, 1806, 20);cell[138]=k;}return k;}

public static string Br() {string k=cell[139];if(k == null){k = Encoding.UTF8.GetString(bytes, 1826, 17);cell[139]=k;}return k;}

public static string BS() {string k=cell[140];if(k == null){k = Encoding.UTF8.GetString(bytes, 1843, 15);cell[140]=k;}return k;}

public static string Bs() {string k=cell[141];if(k == null){k = Encoding.UTF8.GetString(bytes, 1858, 17);cell[141]=k;}return k;}

public static string BT() {string k=cell[142];if(k == null){k = Encoding.UTF8.GetString(bytes, 1875, 5);cell[142]=k;}return k;}

public static string Bt() {string k=cell[143];if(k == null){k = Encoding.UTF8.GetString(bytes, 1880, 4);cell[143]=k;}return k;}

public static string BU() {string k=cell[144];if(k == null){k = Encoding.UTF8.GetString(bytes, 1884, 4);cell[144]=k;}return k;}

/// <summary>
/// Three bytes from 1888, the other three-byte entry besides T(). Its neighbors BU() and BV() take
/// four and five bytes, so the offsets around it advance in small steps: 1884, 1888, 1891, 1896.
/// </summary>
public static string Bu() {string k=cell[145];if(k == null){k = Encoding.UTF8.GetString(bytes, 1888, 3);cell[145]=k;}return k;}

public static string BV() {string k=cell[146];if(k == null){k = Encoding.UTF8.GetString(bytes, 1891, 5);cell[146]=k;}return k;}

public static string Bv() {string k=cell[147];if(k == null){k = Encoding.UTF8.GetString(bytes, 1896, 4);cell[147]=k;}return k;}

public static string BW() {string k=cell[148];if(k == null){k = Encoding.UTF8.GetString(bytes, 1900, 9);cell[148]=k;}return k;}

public static string Bw() {string k=cell[149];if(k == null){k = Encoding.UTF8.GetString(bytes, 1909, 8);cell[149]=k;}return k;}

public static string BX() {string k=cell[150];if(k == null){k = Encoding.UTF8.GetString(bytes, 1917, 7);cell[150]=k;}return k;}

public static string Bx() {string k=cell[151];if(k == null){k = Encoding.UTF8.GetString(bytes, 1924, 8);cell[151]=k;}return k;}

public static string BY() {string k=cell[152];if(k == null){k = Encoding.UTF8.GetString(bytes, 1932, 8);cell[152]=k;}return k;}

public static string By() {string k=cell[153];if(k == null){k = Encoding.UTF8.GetString(bytes, 1940, 15);cell[153]=k;}return k;}

public static string BZ() {string k=cell[154];if(k == null){k = Encoding.UTF8.GetString(bytes, 1955, 8);cell[154]=k;}return k;}

public static string Bz() {string k=cell[155];if(k == null){k = Encoding.UTF8.GetString(bytes, 1963, 8);cell[155]=k;}return k;}

/// <summary>
/// Start of the block with leading lower-case b, slot 156, eight bytes from 1971. Because cell is
/// indexed by position rather than by name, moving a method within the class without renumbering
/// its slot leaves the mapping unchanged.
/// </summary>
public static string bA() {string k=cell[156];if(k == null){k = Encoding.UTF8.GetString(bytes, 1971, 8);cell[156]=k;}return k;}

public static string ba() {string k=cell[157];if(k == null){k = Encoding.UTF8.GetString(bytes, 1979, 6);cell[157]=k;}return k;}

public static string bB() {string k=cell[158];if(k == null){k = Encoding.UTF8.GetString(bytes, 1985, 6);cell[158]=k;}return k;}

public static string bb() {string k=cell[159];if(k == null){k = Encoding.UTF8.GetString(bytes, 1991, 8);cell[159]=k;}return k;}

public static string bC() {string k=cell[160];if(k == null){k = Encoding.UTF8.GetString(bytes, 1999, 13);cell[160]=k;}return k;}

public static string bc() {string k=cell[161];if(k == null){k = Encoding.UTF8.GetString(bytes, 2012, 12);cell[161]=k;}return k;}

public static string bD() {string k=cell[162];if(k == null){k = Encoding.UTF8.GetString(bytes, 2024, 6);cell[162]=k;}return k;}

public static string bd() {string k=cell[163];if(k == null){k = Encoding.UTF8.GetString(bytes, 2030, 11);cell[163]=k;}return k;}

public static string bE() {string k=cell[164];if(k == null){k = Encoding.UTF8.GetString(bytes, 2041, 12);cell[164]=k;}return k;}

public static string be() {string k=cell[165];if(k == null){k = Encoding.UTF8.GetString(bytes, 2053, 4);cell[165]=k;}return k;}

public static string bF() {string k=cell[166];if(k == null){k = Encoding.UTF8.GetString(bytes, 2057, 10);cell[166]=k;}return k;}

public static string bf() {string k=cell[167];if(k == null){k = Encoding.UTF8.GetString(bytes, 2067, 8);cell[167]=k;}return k;}

public static string bG() {string k=cell[168];if(k == null){k = Encoding.UTF8.GetString(bytes, 2075, 8);cell[168]=k;}return k;}

public static string bg() {string k=cell[169];if(k == null){k = Encoding.UTF8.GetString(bytes, 2083, 7);cell[169]=k;}return k;}

public static string bH() {string k=cell[170];if(k == null){k = Encoding.UTF8.GetString(bytes, 2090, 14);cell[170]=k;}return k;}

public static string bh() {string k=cell[171];if(k == null){k = Encoding.UTF8.GetString(bytes, 2104, 9);cell[171]=k;}return k;}

public static string bI() {string k=cell[172];if(k == null){k = Encoding.UTF8.GetString(bytes, 2113, 9);cell[172]=k;}return k;}

public static string bi() {string k=cell[173];if(k == null){k = Encoding.UTF8.GetString(bytes, 2122, 7);cell[173]=k;}return k;}

public static string bJ() {string k=cell[174];if(k == null){k = Encoding.UTF8.GetString(bytes, 2129, 11);cell[174]=k;}return k;}

public static string bj() {string k=cell[175];if(k == null){k = Encoding.UTF8.GetString(bytes, 2140, 12);cell[175]=k;}return k;}

public static string bK() {string k=cell[176];if(k == null){k = Encoding.UTF8.GetString(bytes, 2152, 19);cell[176]=k;}return k;}

public static string bk() {string k=cell[177];if(k == null){k = Encoding.UTF8.GetString(bytes, 2171, 21);cell[177]=k;}return k;}

public static string bL() {string k=cell[178];if(k == null){k = Encoding.UTF8.GetString(bytes, 2192, 16);cell[178]=k;}return k;}

public static string bl() {string k=cell[179];if(k == null){k = Encoding.UTF8.GetString(bytes, 2208, 16);cell[179]=k;}return k;}

public static string bM() {string k=cell[180];if(k == null){k = Encoding.UTF8.GetString(bytes, 2224, 14);cell[180]=k;}return k;}

public static string bm() {string k=cell[181];if(k == null){k = Encoding.UTF8.GetString(bytes, 2238, 9);cell[181]=k;}return k;}

public static string bN() {string k=cell[182];if(k == null){k = Encoding.UTF8.GetString(bytes, 2247, 17);cell[182]=k;}return k;}

public static string bn() {string k=cell[183];if(k == null){k = Encoding.UTF8.GetString(bytes, 2264, 23);cell[183]=k;}return k;}

/// <summary>
/// Thirty bytes from 2287, the largest count in the leading-b block. bo() at 2317 follows, since
/// 2287 + 30 = 2317.
/// </summary>
public static string bO() {string k=cell[184];if(k == null){k = Encoding.UTF8.GetString(bytes, 2287, 30);cell[184]=k;}return k;}

public static string bo() {string k=cell[185];if(k == null){k = Encoding.UTF8.GetString(bytes, 2317, 11);cell[185]=k;}return k;}

public static string bP() {string k=cell[186];if(k == null){k = Encoding.UTF8.GetString(bytes, 2328, 8);cell[186]=k;}return k;}

public static string bp() {string k=cell[187];if(k == null){k = Encoding.UTF8.GetString(bytes, 2336, 15);cell[187]=k;}return k;}

public static string bQ() {string k=cell[188];if(k == null){k = Encoding.UTF8.GetString(bytes, 2351, 8);cell[188]=k;}return k;}

public static string bq() {string k=cell[189];if(k == null){k = Encoding.UTF8.GetString(bytes, 2359, 8);cell[189]=k;}return k;}

public static string bR() {string k=cell[190];if(k == null){k = Encoding.UTF8.GetString(bytes, 2367, 15);cell[190]=k;}return k;}

public static string br() {string k=cell[191];if(k == null){k = Encoding.UTF8.GetString(bytes, 2382, 13);cell[191]=k;}return k;}

public static string bS() {string k=cell[192];if(k == null){k = Encoding.UTF8.GetString(bytes, 2395, 11);cell[192]=k;}return k;}

public static string bs() {string k=cell[193];if(k == null){k = Encoding.UTF8.GetString(bytes, 2406, 15);cell[193]=k;}return k;}

public static string bT() {string k=cell[194];if(k == null){k = Encoding.UTF8.GetString(bytes, 2421, 13);cell[194]=k;}return k;}

public static string bt() {string k=cell[195];if(k == null){k = Encoding.UTF8.GetString(bytes, 2434, 13);cell[195]=k;}return k;}

public static string bU() {string k=cell[196];if(k == null){k = Encoding.UTF8.GetString(bytes, 2447, 19);cell[196]=k;}return k;}

public static string bu() {string k=cell[197];if(k == null){k = Encoding.UTF8.GetString(bytes, 2466, 23);cell[197]=k;}return k;}

public static string bV() {string k=cell[198];if(k == null){k = Encoding.UTF8.GetString(bytes, 2489, 12);cell[198]=k;}return k;}

public static string bv() {string k=cell[199];if(k == null){k = Encoding.UTF8.GetString(bytes, 2501, 4);cell[199]=k;}return k;}

public static string bW() {string k=cell[200];if(k == null){k = Encoding.UTF8.GetString(bytes, 2505, 9);cell[200]=k;}return k;}

public static string bw() {string k=cell[201];if(k == null){k = Encoding.UTF8.GetString(bytes, 2514, 12);cell[201]=k;}return k;}

public static string bX() {string k=cell[202];if(k == null){k = Encoding.UTF8.GetString(bytes, 2526, 8);cell[202]=k;}return k;}

public static string bx() {string k=cell[203];if(k == null){k = Encoding.UTF8.GetString(bytes, 2534, 8);cell[203]=k;}return k;}

public static string bY() {string k=cell[204];if(k == null){k = Encoding.UTF8.GetString(bytes, 2542, 13);cell[204]=k;}return k;}

public static string by() {string k=cell[205];if(k == null){k = Encoding.UTF8.GetString(bytes, 2555, 8);cell[205]=k;}return k;}

public static string bZ() {string k=cell[206];if(k == null){k = Encoding.UTF8.GetString(bytes, 2563, 11);cell[206]=k;}return k;}

public static string bz() {string k=cell[207];if(k == null){k = Encoding.UTF8.GetString(bytes, 2574, 9);cell[207]=k;}return k;}

/// <summary>
/// First accessor with leading C, slot 208, seven bytes from 2583. The C and c blocks together run
/// through slot 311.
/// </summary>
public static string CA() {string k=cell[208];if(k == null){k = Encoding.UTF8.GetString(bytes, 2583, 7);cell[208]=k;}return k;}

public static string Ca() {string k=cell[209];if(k == null){k = Encoding.UTF8.GetString(bytes, 2590, 17);cell[209]=k;}return k;}

public static string CB() {string k=cell[210];if(k == null){k = Encoding.UTF8.GetString(bytes, 2607, 20);cell[210]=k;}return k;}

public static string Cb() {string k=cell[211];if(k == null){k = Encoding.UTF8.GetString(bytes, 2627, 19);cell[211]=k;}return k;}

/// <summary>
/// Forty-two bytes from 2646, ending at 2688. Entries from here on are mostly much longer than the
/// earlier ones.
/// </summary>
public static string CC() {string k=cell[212];if(k == null){k = Encoding.UTF8.GetString(bytes, 2646, 42);cell[212]=k;}return k;}

/// <summary>
/// Ninety-two bytes from 2688, the first range above 50. Longer entries make the caching matter
/// more, because each uncached call would decode and allocate the full string again.
/// </summary>
public static string Cc() {string k=cell[213];if(k == null){k = Encoding.UTF8.GetString(bytes, 2688, 92);cell[213]=k;}return k;}

public static string CD() {string k=cell[214];if(k == null){k = Encoding.UTF8.GetString(bytes, 2780, 74);cell[214]=k;}return k;}

public static string Cd() {string k=cell[215];if(k == null){k = Encoding.UTF8.GetString(bytes, 2854, 66);cell[215]=k;}return k;}

public static string CE() {string k=cell[216];if(k == null){k = Encoding.UTF8.GetString(bytes, 2920, 58);cell[216]=k;}return k;}

public static string Ce() {string k=cell[217];if(k == null){k = Encoding.UTF8.GetString(bytes, 2978, 48);cell[217]=k;}return k;}

public static string CF() {string k=cell[218];if(k == null){k = Encoding.UTF8.GetString(bytes, 3026, 42);cell[218]=k;}return k;}

/// <summary>
/// First range above one hundred bytes: 101 bytes from 3068, ending at 3169 where CG() begins. In
/// UTF-8 that decodes to between roughly 26 and 101 characters, depending on how many bytes each
/// character uses.
/// </summary>
public static string Cf() {string k=cell[219];if(k == null){k = Encoding.UTF8.GetString(bytes, 3068, 101);cell[219]=k;}return k;}

public static string CG() {string k=cell[220];if(k == null){k = Encoding.UTF8.GetString(bytes, 3169, 93);cell[220]=k;}return k;}

public static string Cg() {string k=cell[221];if(k == null){k = Encoding.UTF8.GetString(bytes, 3262, 108);cell[221]=k;}return k;}

public static string CH() {string k=cell[222];if(k == null){k = Encoding.UTF8.GetString(bytes, 3370, 94);cell[222]=k;}return k;}

public static string Ch() {string k=cell[223];if(k == null){k = Encoding.UTF8.GetString(bytes, 3464, 114);cell[223]=k;}return k;}

public static string CI() {string k=cell[224];if(k == null){k = Encoding.UTF8.GetString(bytes, 3578, 120);cell[224]=k;}return k;}

public static string Ci() {string k=cell[225];if(k == null){k = Encoding.UTF8.GetString(bytes, 3698, 97);cell[225]=k;}return k;}

public static string CJ() {string k=cell[226];if(k == null){k = Encoding.UTF8.GetString(bytes, 3795, 89);cell[226]=k;}return k;}

public static string Cj() {string k=cell[227];if(k == null){k = Encoding.UTF8.GetString(bytes, 3884, 95);cell[227]=k;}return k;}

public static string CK() {string k=cell[228];if(k == null){k = Encoding.UTF8.GetString(bytes, 3979, 111);cell[228]=k;}return k;}

public static string Ck() {string k=cell[229];if(k == null){k = Encoding.UTF8.GetString(bytes, 4090, 113);cell[229]=k;}return k;}

public static string CL() {string k=cell[230];if(k == null){k = Encoding.UTF8.GetString(bytes, 4203, 90);cell[230]=k;}return k;}

public static string Cl() {string k=cell[231];if(k == null){k = Encoding.UTF8.GetString(bytes, 4293, 99);cell[231]=k;}return k;}

public static string CM() {string k=cell[232];if(k == null){k = Encoding.UTF8.GetString(bytes, 4392, 97);cell[232]=k;}return k;}

public static string Cm() {string k=cell[233];if(k == null){k = Encoding.UTF8.GetString(bytes, 4489, 96);cell[233]=k;}return k;}

public static string CN() {string k=cell[234];if(k == null){k = Encoding.UTF8.GetString(bytes, 4585, 78);cell[234]=k;}return k;}

public static string Cn() {string k=cell[235];if(k == null){k = Encoding.UTF8.GetString(bytes, 4663, 79);cell[235]=k;}return k;}

public static string CO() {string k=cell[236];if(k == null){k = Encoding.UTF8.GetString(bytes, 4742, 76);cell[236]=k;}return k;}

public static string Co() {string k=cell[237];if(k == null){k = Encoding.UTF8.GetString(bytes, 4818, 96);cell[237]=k;}return k;}

public static string CP() {string k=cell[238];if(k == null){k = Encoding.UTF8.GetString(bytes, 4914, 101);cell[238]=k;}return k;}

public static string Cp() {string k=cell[239];if(k == null){k = Encoding.UTF8.GetString(bytes, 5015, 114);cell[239]=k;}return k;}

public static string CQ() {string k=cell[240];if(k == null){k = Encoding.UTF8.GetString(bytes, 5129, 98);cell[240]=k;}return k;}

public static string Cq() {string k=cell[241];if(k == null){k = Encoding.UTF8.GetString(bytes, 5227, 84);cell[241]=k;}return k;}

public static string CR() {string k=cell[242];if(k == null){k = Encoding.UTF8.GetString(bytes, 5311, 105);cell[242]=k;}return k;}

public static string Cr() {string k=cell[243];if(k == null){k = Encoding.UTF8.GetString(bytes, 5416, 79);cell[243]=k;}return k;}

public static string CS() {string k=cell[244];if(k == null){k = Encoding.UTF8.GetString(bytes, 5495, 107);cell[244]=k;}return k;}

public static string Cs() {string k=cell[245];if(k == null){k = Encoding.UTF8.GetString(bytes, 5602, 111);cell[245]=k;}return k;}

public static string CT() {string k=cell[246];if(k == null){k = Encoding.UTF8.GetString(bytes, 5713, 98);cell[246]=k;}return k;}

public static string Ct() {string k=cell[247];if(k == null){k = Encoding.UTF8.GetString(bytes, 5811, 111);cell[247]=k;}return k;}

public static string CU() {string k=cell[248];if(k == null){k = Encoding.UTF8.GetString(bytes, 5922, 43);cell[248]=k;}return k;}

public static string Cu() {string k=cell[249];if(k == null){k = Encoding.UTF8.GetString(bytes, 5965, 53);cell[249]=k;}return k;}

public static string CV() {string k=cell[250];if(k == null){k = Encoding.UTF8.GetString(bytes, 6018, 91);cell[250]=k;}return k;}

public static string Cv() {string k=cell[251];if(k == null){k = Encoding.UTF8.GetString(bytes, 6109, 87);cell[251]=k;}return k;}

public static string CW() {string k=cell[252];if(k == null){k = Encoding.UTF8.GetString(bytes, 6196, 46);cell[252]=k;}return k;}

public static string Cw() {string k=cell[253];if(k == null){k = Encoding.UTF8.GetString(bytes, 6242, 80);cell[253]=k;}return k;}

public static string CX() {string k=cell[254];if(k == null){k = Encoding.UTF8.GetString(bytes, 6322, 62);cell[254]=k;}return k;}

public static string Cx() {string k=cell[255];if(k == null){k = Encoding.UTF8.GetString(bytes, 6384, 54);cell[255]=k;}return k;}

public static string CY() {string k=cell[256];if(k == null){k = Encoding.UTF8.GetString(bytes, 6438, 44);cell[256]=k;}return k;}

public static string Cy() {string k=cell[257];if(k == null){k = Encoding.UTF8.GetString(bytes, 6482, 91);cell[257]=k;}return k;}

public static string CZ() {string k=cell[258];if(k == null){k = Encoding.UTF8.GetString(bytes, 6573, 91);cell[258]=k;}return k;}

public static string Cz() {string k=cell[259];if(k == null){k = Encoding.UTF8.GetString(bytes, 6664, 110);cell[259]=k;}return k;}

/// <summary>
/// Start of the block with leading lower-case c, slot 260, taking 143 bytes from 6774. That is the
/// longest range so far, and it ends at 6917, where ca() starts.
/// </summary>
public static string cA() {string k=cell[260];if(k == null){k = Encoding.UTF8.GetString(bytes, 6774, 143);cell[260]=k;}return k;}

public static string ca() {string k=cell[261];if(k == null){k = Encoding.UTF8.GetString(bytes, 6917, 44);cell[261]=k;}return k;}

public static string cB() {string k=cell[262];if(k == null){k = Encoding.UTF8.GetString(bytes, 6961, 21);cell[262]=k;}return k;}

public static string cb() {string k=cell[263];if(k == null){k = Encoding.UTF8.GetString(bytes, 6982, 82);cell[263]=k;}return k;}

public static string cC() {string k=cell[264];if(k == null){k = Encoding.UTF8.GetString(bytes, 7064, 32);cell[264]=k;}return k;}

public static string cc() {string k=cell[265];if(k == null){k = Encoding.UTF8.GetString(bytes, 7096, 22);cell[265]=k;}return k;}

public static string cD() {string k=cell[266];if(k == null){k = Encoding.UTF8.GetString(bytes, 7118, 73);cell[266]=k;}return k;}

public static string cd() {string k=cell[267];if(k == null){k = Encoding.UTF8.GetString(bytes, 7191, 70);cell[267]=k;}return k;}

public static string cE() {string k=cell[268];if(k == null){k = Encoding.UTF8.GetString(bytes, 7261, 100);cell[268]=k;}return k;}

public static string ce() {string k=cell[269];if(k == null){k = Encoding.UTF8.GetString(bytes, 7361, 110);cell[269]=k;}return k;}

public static string cF() {string k=cell[270];if(k == null){k = Encoding.UTF8.GetString(bytes, 7471, 101);cell[270]=k;}return k;}

public static string cf() {string k=cell[271];if(k == null){k = Encoding.UTF8.GetString(bytes, 7572, 107);cell[271]=k;}return k;}

public static string cG() {string k=cell[272];if(k == null){k = Encoding.UTF8.GetString(bytes, 7679, 113);cell[272]=k;}return k;}

public static string cg() {string k=cell[273];if(k == null){k = Encoding.UTF8.GetString(bytes, 7792, 103);cell[273]=k;}return k;}

public static string cH() {string k=cell[274];if(k == null){k = Encoding.UTF8.GetString(bytes, 7895, 116);cell[274]=k;}return k;}

public static string ch() {string k=cell[275];if(k == null){k = Encoding.UTF8.GetString(bytes, 8011, 100);cell[275]=k;}return k;}

public static string cI() {string k=cell[276];if(k == null){k = Encoding.UTF8.GetString(bytes, 8111, 86);cell[276]=k;}return k;}

public static string ci() {string k=cell[277];if(k == null){k = Encoding.UTF8.GetString(bytes, 8197, 122);cell[277]=k;}return k;}

public static string cJ() {string k=cell[278];if(k == null){k = Encoding.UTF8.GetString(bytes, 8319, 113);cell[278]=k;}return k;}

public static string cj() {string k=cell[279];if(k == null){k = Encoding.UTF8.GetString(bytes, 8432, 102);cell[279]=k;}return k;}

public static string cK() {string k=cell[280];if(k == null){k = Encoding.UTF8.GetString(bytes, 8534, 124);cell[280]=k;}return k;}

public static string ck() {string k=cell[281];if(k == null){k = Encoding.UTF8.GetString(bytes, 8658, 80);cell[281]=k;}return k;}

public static string cL() {string k=cell[282];if(k == null){k = Encoding.UTF8.GetString(bytes, 8738, 68);cell[282]=k;}return k;}

public static string cl() {string k=cell[283];if(k == null){k = Encoding.UTF8.GetString(bytes, 8806, 96);cell[283]=k;}return k;}

public static string cM() {string k=cell[284];if(k == null){k = Encoding.UTF8.GetString(bytes, 8902, 46);cell[284]=k;}return k;}

public static string cm() {string k=cell[285];if(k == null){k = Encoding.UTF8.GetString(bytes, 8948, 47);cell[285]=k;}return k;}

public static string cN() {string k=cell[286];if(k == null){k = Encoding.UTF8.GetString(bytes, 8995, 45);cell[286]=k;}return k;}

public static string cn() {string k=cell[287];if(k == null){k = Encoding.UTF8.GetString(bytes, 9040, 48);cell[287]=k;}return k;}

public static string cO() {string k=cell[288];if(k == null){k = Encoding.UTF8.GetString(bytes, 9088, 66);cell[288]=k;}return k;}

public static string co() {string k=cell[289];if(k == null){k = Encoding.UTF8.GetString(bytes, 9154, 15);cell[289]=k;}return k;}

/// <summary>
/// 127 bytes from 9169, ending at 9296. The same count appears again for DI(), DJ() and DK(). Only
/// offset and count distinguish entries, so two equal counts at different offsets are unrelated.
/// </summary>
public static string cP() {string k=cell[290];if(k == null){k = Encoding.UTF8.GetString(bytes, 9169, 127);cell[290]=k;}return k;}

public static string cp() {string k=cell[291];if(k == null){k = Encoding.UTF8.GetString(bytes, 9296, 83);cell[291]=k;}return k;}

public static string cQ() {string k=cell[292];if(k == null){k = Encoding.UTF8.GetString(bytes, 9379, 98);cell[292]=k;}return k;}

public static string cq() {string k=cell[293];if(k == null){k = Encoding.UTF8.GetString(bytes, 9477, 70);cell[293]=k;}return k;}

public static string cR() {string k=cell[294];if(k == null){k = Encoding.UTF8.GetString(bytes, 9547, 70);cell[294]=k;}return k;}

public static string cr() {string k=cell[295];if(k == null){k = Encoding.UTF8.GetString(bytes, 9617, 85);cell[295]=k;}return k;}

public static string cS() {string k=cell[296];if(k == null){k = Encoding.UTF8.GetString(bytes, 9702, 95);cell[296]=k;}return k;}

public static string cs() {string k=cell[297];if(k == null){k = Encoding.UTF8.GetString(bytes, 9797, 112);cell[297]=k;}return k;}

/// <summary>
/// 189 bytes from 9909, one of a run of very long ranges from cT() to cw(). This run covers offsets
/// 9909 to 11357, about 1448 bytes.
/// </summary>
public static string cT() {string k=cell[298];if(k == null){k = Encoding.UTF8.GetString(bytes, 9909, 189);cell[298]=k;}return k;}

public static string ct() {string k=cell[299];if(k == null){k = Encoding.UTF8.GetString(bytes, 10098, 175);cell[299]=k;}return k;}

public static string cU() {string k=cell[300];if(k == null){k = Encoding.UTF8.GetString(bytes, 10273, 163);cell[300]=k;}return k;}

public static string cu() {string k=cell[301];if(k == null){k = Encoding.UTF8.GetString(bytes, 10436, 187);cell[301]=k;}return k;}

public static string cV() {string k=cell[302];if(k == null){k = Encoding.UTF8.GetString(bytes, 10623, 191);cell[302]=k;}return k;}

public static string cv() {string k=cell[303];if(k == null){k = Encoding.UTF8.GetString(bytes, 10814, 181);cell[303]=k;}return k;}

/// <summary>
/// 193 bytes from 10995, the largest single count in the table. The whole range must lie inside
/// bytes: a shorter array makes GetString throw ArgumentOutOfRangeException, and slot 304 stays
/// null.
/// </summary>
public static string cW() {string k=cell[304];if(k == null){k = Encoding.UTF8.GetString(bytes, 10995, 193);cell[304]=k;}return k;}

public static string cw() {string k=cell[305];if(k == null){k = Encoding.UTF8.GetString(bytes, 11188, 169);cell[305]=k;}return k;}

public static string cX() {string k=cell[306];if(k == null){k = Encoding.UTF8.GetString(bytes, 11357, 84);cell[306]=k;}return k;}

public static string cx() {string k=cell[307];if(k == null){k = Encoding.UTF8.GetString(bytes, 11441, 84);cell[307]=k;}return k;}

public static string cY() {string k=cell[308];if(k == null){k = Encoding.UTF8.GetString(bytes, 11525, 68);cell[308]=k;}return k;}

public static string cy() {string k=cell[309];if(k == null){k = Encoding.UTF8.GetString(bytes, 11593, 80);cell[309]=k;}return k;}

public static string cZ() {string k=cell[310];if(k == null){k = Encoding.UTF8.GetString(bytes, 11673, 86);cell[310]=k;}return k;}

public static string cz() {string k=cell[311];if(k == null){k = Encoding.UTF8.GetString(bytes, 11759, 96);cell[311]=k;}return k;}

/// <summary>
/// Start of the block with leading D, slot 312, 44 bytes from 11855. This block runs to DV() at
/// slot 354, the last one declared.
/// </summary>
public static string DA() {string k=cell[312];if(k == null){k = Encoding.UTF8.GetString(bytes, 11855, 44);cell[312]=k;}return k;}

/// <summary>
/// Fifteen bytes from 11899, a short entry among long ones. Length plays no part in the cache
/// logic: the slot check and store are the same whether the decode covers 15 bytes or 193.
/// </summary>
public static string Da() {string k=cell[313];if(k == null){k = Encoding.UTF8.GetString(bytes, 11899, 15);cell[313]=k;}return k;}

public static string DB() {string k=cell[314];if(k == null){k = Encoding.UTF8.GetString(bytes, 11914, 70);cell[314]=k;}return k;}

public static string Db() {string k=cell[315];if(k == null){k = Encoding.UTF8.GetString(bytes, 11984, 70);cell[315]=k;}return k;}

public static string DC() {string k=cell[316];if(k == null){k = Encoding.UTF8.GetString(bytes, 12054, 51);cell[316]=k;}return k;}

public static string Dc() {string k=cell[317];if(k == null){k = Encoding.UTF8.GetString(bytes, 12105, 97);cell[317]=k;}return k;}

public static string DD() {string k=cell[318];if(k == null){k = Encoding.UTF8.GetString(bytes, 12202, 109);cell[318]=k;}return k;}

public static string Dd() {string k=cell[319];if(k == null){k = Encoding.UTF8.GetString(bytes, 12311, 93);cell[319]=k;}return k;}

public static string DE() {string k=cell[320];if(k == null){k = Encoding.UTF8.GetString(bytes, 12404, 68);cell[320]=k;}return k;}

public static string De() {string k=cell[321];if(k == null){k = Encoding.UTF8.GetString(bytes, 12472, 86);cell[321]=k;}return k;}

public static string DF() {string k=cell[322];if(k == null){k = Encoding.UTF8.GetString(bytes, 12558, 99);cell[322]=k;}return k;}

public static string Df() {string k=cell[323];if(k == null){k = Encoding.UTF8.GetString(bytes, 12657, 53);cell[323]=k;}return k;}

public static string DG() {string k=cell[324];if(k == null){k = Encoding.UTF8.GetString(bytes, 12710, 98);cell[324]=k;}return k;}

public static string Dg() {string k=cell[325];if(k == null){k = Encoding.UTF8.GetString(bytes, 12808, 68);cell[325]=k;}return k;}

public static string DH() {string k=cell[326];if(k == null){k = Encoding.UTF8.GetString(bytes, 12876, 80);cell[326]=k;}return k;}

public static string Dh() {string k=cell[327];if(k == null){k = Encoding.UTF8.GetString(bytes, 12956, 83);cell[327]=k;}return k;}

public static string DI() {string k=cell[328];if(k == null){k = Encoding.UTF8.GetString(bytes, 13039, 127);cell[328]=k;}return k;}

public static string Di() {string k=cell[329];if(k == null){k = Encoding.UTF8.GetString(bytes, 13166, 87);cell[329]=k;}return k;}

public static string DJ() {string k=cell[330];if(k == null){k = Encoding.UTF8.GetString(bytes, 13253, 127);cell[330]=k;}return k;}

public static string Dj() {string k=cell[331];if(k == null){k = Encoding.UTF8.GetString(bytes, 13380, 91);cell[331]=k;}return k;}

public static string DK() {string k=cell[332];if(k == null){k = Encoding.UTF8.GetString(bytes, 13471, 127);cell[332]=k;}return k;}

public static string Dk() {string k=cell[333];if(k == null){k = Encoding.UTF8.GetString(bytes, 13598, 107);cell[333]=k;}return k;}

public static string DL() {string k=cell[334];if(k == null){k = Encoding.UTF8.GetString(bytes, 13705, 96);cell[334]=k;}return k;}

public static string Dl() {string k=cell[335];if(k == null){k = Encoding.UTF8.GetString(bytes, 13801, 107);cell[335]=k;}return k;}

public static string DM() {string k=cell[336];if(k == null){k = Encoding.UTF8.GetString(bytes, 13908, 85);cell[336]=k;}return k;}

public static string Dm() {string k=cell[337];if(k == null){k = Encoding.UTF8.GetString(bytes, 13993, 96);cell[337]=k;}return k;}

public static string DN() {string k=cell[338];if(k == null){k = Encoding.UTF8.GetString(bytes, 14089, 83);cell[338]=k;}return k;}

/// <summary>
/// 133 bytes from 14172, ending at 14305 where DO() begins.
/// </summary>
public static string Dn() {string k=cell[339];if(k == null){k = Encoding.UTF8.GetString(bytes, 14172, 133);cell[339]=k;}return k;}

public static string DO() {string k=cell[340];if(k == null){k = Encoding.UTF8.GetString(bytes, 14305, 81);cell[340]=k;}return k;}

/// <summary>
/// Do needs no @ prefix because C# keywords are case-sensitive and only the lower-case do is
/// reserved. Forty-eight bytes from 14386.
/// </summary>
public static string Do() {string k=cell[341];if(k == null){k = Encoding.UTF8.GetString(bytes, 14386, 48);cell[341]=k;}return k;}

public static string DP() {string k=cell[342];if(k == null){k = Encoding.UTF8.GetString(bytes, 14434, 43);cell[342]=k;}return k;}

public static string Dp() {string k=cell[343];if(k == null){k = Encoding.UTF8.GetString(bytes, 14477, 88);cell[343]=k;}return k;}

public static string DQ() {string k=cell[344];if(k == null){k = Encoding.UTF8.GetString(bytes, 14565, 52);cell[344]=k;}return k;}

public static string Dq() {string k=cell[345];if(k == null){k = Encoding.UTF8.GetString(bytes, 14617, 98);cell[345]=k;}return k;}

public static string DR() {string k=cell[346];if(k == null){k = Encoding.UTF8.GetString(bytes, 14715, 41);cell[346]=k;}return k;}

public static string Dr() {string k=cell[347];if(k == null){k = Encoding.UTF8.GetString(bytes, 14756, 87);cell[347]=k;}return k;}

public static string DS() {string k=cell[348];if(k == null){k = Encoding.UTF8.GetString(bytes, 14843, 39);cell[348]=k;}return k;}

public static string Ds() {string k=cell[349];if(k == null){k = Encoding.UTF8.GetString(bytes, 14882, 69);cell[349]=k;}return k;}

public static string DT() {string k=cell[350];if(k == null){k = Encoding.UTF8.GetString(bytes, 14951, 37);cell[350]=k;}return k;}

public static string Dt() {string k=cell[351];if(k == null){k = Encoding.UTF8.GetString(bytes, 14988, 78);cell[351]=k;}return k;}

public static string DU() {string k=cell[352];if(k == null){k = Encoding.UTF8.GetString(bytes, 15066, 78);cell[352]=k;}return k;}

public static string Du() {string k=cell[353];if(k == null){k = Encoding.UTF8.GetString(bytes, 15144, 92);cell[353]=k;}return k;}

/// <summary>
/// Last accessor, slot 354, 130 bytes from 15236. Its end, 15236 + 130 = 15366, is the total length
/// of all ranges, so bytes must hold at least 15366 entries. The highest slot used is 354, so cell
/// needs at least 355 slots. Adding an entry after this one means starting at 15366 and using slot
/// 355.
/// </summary>
public static string DV() {string k=cell[354];if(k == null){k = Encoding.UTF8.GetString(bytes, 15236, 130);cell[354]=k;}return k;}


}
}
