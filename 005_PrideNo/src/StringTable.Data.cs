namespace PrideNo {
internal partial class StringTable {
/// <summary>
/// Sets the two arrays the accessors read. The table's bytes are not in the repository, so there is
/// nothing to decode: every slot is filled with a placeholder made from its own index, which keeps the
/// values distinct and stable, and the byte array stays empty.
/// </summary>
static StringTable() {
bytes = System.Array.Empty<byte>();
cell = new string[355];
for (int i = 0; i < cell.Length; i++) cell[i] = "PrideNo.StringTable#" + i;
}
}
}
