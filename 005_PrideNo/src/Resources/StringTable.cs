/*
 * Returns strings by fixed index, with one parameterless static accessor for each entry from 1396
 * to 1731. Each accessor reads its own slot of StringCache once and returns that value if it is
 * not null. If the slot is null, it calls LoadString with the same index, a start offset and a
 * length, and returns that result instead. The 336 offset and length pairs cover one continuous
 * range from 54564 up to 67540 with no gaps or overlaps, so each offset equals the previous offset
 * plus the previous length. StringCache and LoadString are the only state these accessors share.
 */
namespace Resources
{
    internal partial class StringTable
    {
        /// <summary>
        /// This starts a run of fifteen entries, 1396 to 1410, that all pass a length of 48. Within
        /// the run the offset is 54564 + 48 × (index − 1396).
        /// </summary>
        public static string CachedString1396()
        {
            // The slot is read once into a local variable. The null test and the returned value
            // therefore come from the same read, even if another thread changes the slot between
            // them.
            string strTemp = StringCache[1396];
            // The ?? operator tests only for null, so any non-null entry counts as a hit and
            // LoadString is not called. The offset and length only matter on a miss, so a wrong
            // pair shows up only when the slot is null.
            return strTemp ?? LoadString(1396, 54564, 48);
        }

        /// <summary>
        /// The index in the method name, the StringCache subscript and the first LoadString
        /// argument are the same number in every accessor. A copied accessor needs all three
        /// changed, plus its offset.
        /// </summary>
        public static string CachedString1397()
        {
            string strTemp = StringCache[1397];
            // Offset 54612 is 54564 + 48, the end of entry 1396's span.
            return strTemp ?? LoadString(1397, 54612, 48);
        }

        /// <summary>
        /// No lock is taken here. Two threads that both find slot 1398 null can each call
        /// LoadString and return whatever it gives them.
        /// </summary>
        public static string CachedString1398()
        {
            string strTemp = StringCache[1398];
            // 54660 + 48 = 54708, which is where entry 1399 begins.
            return strTemp ?? LoadString(1398, 54660, 48);
        }

        public static string CachedString1399()
        {
            string strTemp = StringCache[1399];
            // 54708 = 54564 + 48 × 3, following the run formula.
            return strTemp ?? LoadString(1399, 54708, 48);
        }

        /// <summary>
        /// The accessors take no arguments, so a caller picks an entry only by which method it
        /// names.
        /// </summary>
        public static string CachedString1400()
        {
            string strTemp = StringCache[1400];
            // 54756 = 54564 + 48 × 4. This span runs up to 54804.
            return strTemp ?? LoadString(1400, 54756, 48);
        }

        public static string CachedString1401()
        {
            string strTemp = StringCache[1401];
            // 54804 = 54564 + 240, which is five 48-unit spans past the start of the run.
            return strTemp ?? LoadString(1401, 54804, 48);
        }

        public static string CachedString1402()
        {
            string strTemp = StringCache[1402];
            // Entry 1402 covers 54852 up to 54900.
            return strTemp ?? LoadString(1402, 54852, 48);
        }

        public static string CachedString1403()
        {
            // The result of LoadString is returned but not stored in this method. While slot 1403
            // stays null, every call for 1403 goes back to LoadString.
            string strTemp = StringCache[1403];
            return strTemp ?? LoadString(1403, 54900, 48);
        }

        public static string CachedString1404()
        {
            string strTemp = StringCache[1404];
            // 54948 = 54564 + 48 × 8 = 54564 + 384.
            return strTemp ?? LoadString(1404, 54948, 48);
        }

        public static string CachedString1405()
        {
            string strTemp = StringCache[1405];
            // If LoadString returns null, that null is returned to the caller as is, because the
            // ?? is applied only once.
            return strTemp ?? LoadString(1405, 54996, 48);
        }

        public static string CachedString1406()
        {
            string strTemp = StringCache[1406];
            // 55044 = 54564 + 480, ten spans into the run.
            return strTemp ?? LoadString(1406, 55044, 48);
        }

        public static string CachedString1407()
        {
            string strTemp = StringCache[1407];
            // Nothing here catches exceptions, so any exception thrown by LoadString for entry
            // 1407 reaches the caller.
            return strTemp ?? LoadString(1407, 55092, 48);
        }

        public static string CachedString1408()
        {
            string strTemp = StringCache[1408];
            // 55140 = 54564 + 48 × 12 = 54564 + 576.
            return strTemp ?? LoadString(1408, 55140, 48);
        }

        public static string CachedString1409()
        {
            string strTemp = StringCache[1409];
            // 55188 + 48 = 55236, which is the start of the last 48-length entry.
            return strTemp ?? LoadString(1409, 55188, 48);
        }

        /// <summary>
        /// This is the last entry of the 48 run. The run ends at 55236 + 48 = 55284, which is 15 ×
        /// 48 = 720 units after 54564.
        /// </summary>
        public static string CachedString1410()
        {
            string strTemp = StringCache[1410];
            return strTemp ?? LoadString(1410, 55236, 48);
        }

        /// <summary>
        /// This starts the 54-length run, seventeen entries from 1411 to 1427, where the offset is
        /// 55284 + 54 × (index − 1411).
        /// </summary>
        public static string CachedString1411()
        {
            string strTemp = StringCache[1411];
            // It starts exactly where 1410 ends. Changing an earlier length would mean moving this
            // offset and every later one by the same amount.
            return strTemp ?? LoadString(1411, 55284, 54);
        }

        public static string CachedString1412()
        {
            string strTemp = StringCache[1412];
            // 55338 = 55284 + 54.
            return strTemp ?? LoadString(1412, 55338, 54);
        }

        public static string CachedString1413()
        {
            string strTemp = StringCache[1413];
            // 55392 = 55284 + 108, two spans into the run.
            return strTemp ?? LoadString(1413, 55392, 54);
        }

        public static string CachedString1414()
        {
            string strTemp = StringCache[1414];
            // 55446 = 55284 + 54 × 3.
            return strTemp ?? LoadString(1414, 55446, 54);
        }

        public static string CachedString1415()
        {
            string strTemp = StringCache[1415];
            // 55500 = 55284 + 216.
            return strTemp ?? LoadString(1415, 55500, 54);
        }

        public static string CachedString1416()
        {
            string strTemp = StringCache[1416];
            // 55554 = 55284 + 270, five spans in.
            return strTemp ?? LoadString(1416, 55554, 54);
        }

        public static string CachedString1417()
        {
            string strTemp = StringCache[1417];
            // 55608 = 55284 + 324.
            return strTemp ?? LoadString(1417, 55608, 54);
        }

        public static string CachedString1418()
        {
            string strTemp = StringCache[1418];
            // 55662 = 55284 + 54 × 7 = 55284 + 378.
            return strTemp ?? LoadString(1418, 55662, 54);
        }

        public static string CachedString1419()
        {
            string strTemp = StringCache[1419];
            // 55716 = 55284 + 432.
            return strTemp ?? LoadString(1419, 55716, 54);
        }

        public static string CachedString1420()
        {
            string strTemp = StringCache[1420];
            // 55770 = 55284 + 486, nine spans in.
            return strTemp ?? LoadString(1420, 55770, 54);
        }

        public static string CachedString1421()
        {
            string strTemp = StringCache[1421];
            // 55824 = 55284 + 540.
            return strTemp ?? LoadString(1421, 55824, 54);
        }

        public static string CachedString1422()
        {
            string strTemp = StringCache[1422];
            // 55878 = 55284 + 594.
            return strTemp ?? LoadString(1422, 55878, 54);
        }

        public static string CachedString1423()
        {
            string strTemp = StringCache[1423];
            // 55932 = 55284 + 648, twelve spans in.
            return strTemp ?? LoadString(1423, 55932, 54);
        }

        public static string CachedString1424()
        {
            string strTemp = StringCache[1424];
            // 55986 = 55284 + 702.
            return strTemp ?? LoadString(1424, 55986, 54);
        }

        public static string CachedString1425()
        {
            string strTemp = StringCache[1425];
            // 56040 = 55284 + 54 × 14 = 55284 + 756.
            return strTemp ?? LoadString(1425, 56040, 54);
        }

        public static string CachedString1426()
        {
            string strTemp = StringCache[1426];
            // 56094 + 54 = 56148, which is the start of entry 1427.
            return strTemp ?? LoadString(1426, 56094, 54);
        }

        /// <summary>
        /// This is the last entry of the 54 run. It ends at 56148 + 54 = 56202, so the run covers
        /// 17 × 54 = 918 units.
        /// </summary>
        public static string CachedString1427()
        {
            string strTemp = StringCache[1427];
            return strTemp ?? LoadString(1427, 56148, 54);
        }

        /// <summary>
        /// This starts an eleven-entry run, 1428 to 1438, with length 45. The offset is 56202 + 45
        /// × (index − 1428).
        /// </summary>
        public static string CachedString1428()
        {
            string strTemp = StringCache[1428];
            // 56202 continues straight on from the 54 run, and the span reaches 56247.
            return strTemp ?? LoadString(1428, 56202, 45);
        }

        public static string CachedString1429()
        {
            string strTemp = StringCache[1429];
            // 56247 = 56202 + 45.
            return strTemp ?? LoadString(1429, 56247, 45);
        }

        public static string CachedString1430()
        {
            string strTemp = StringCache[1430];
            // 56292 = 56202 + 90.
            return strTemp ?? LoadString(1430, 56292, 45);
        }

        public static string CachedString1431()
        {
            string strTemp = StringCache[1431];
            // 56337 = 56202 + 135.
            return strTemp ?? LoadString(1431, 56337, 45);
        }

        public static string CachedString1432()
        {
            string strTemp = StringCache[1432];
            // 56382 = 56202 + 180, four spans in.
            return strTemp ?? LoadString(1432, 56382, 45);
        }

        public static string CachedString1433()
        {
            string strTemp = StringCache[1433];
            // 56427 = 56202 + 225.
            return strTemp ?? LoadString(1433, 56427, 45);
        }

        public static string CachedString1434()
        {
            string strTemp = StringCache[1434];
            // 56472 = 56202 + 270.
            return strTemp ?? LoadString(1434, 56472, 45);
        }

        public static string CachedString1435()
        {
            string strTemp = StringCache[1435];
            // 56517 = 56202 + 315.
            return strTemp ?? LoadString(1435, 56517, 45);
        }

        public static string CachedString1436()
        {
            string strTemp = StringCache[1436];
            // 56562 = 56202 + 360, eight spans in.
            return strTemp ?? LoadString(1436, 56562, 45);
        }

        public static string CachedString1437()
        {
            string strTemp = StringCache[1437];
            // 56607 = 56202 + 405.
            return strTemp ?? LoadString(1437, 56607, 45);
        }

        /// <summary>
        /// This closes the 45 run. 56652 + 45 = 56697, so 11 × 45 = 495 units in total.
        /// </summary>
        public static string CachedString1438()
        {
            string strTemp = StringCache[1438];
            return strTemp ?? LoadString(1438, 56652, 45);
        }

        /// <summary>
        /// This starts the 47-length run, fourteen entries from 1439 to 1452, where the offset is
        /// 56697 + 47 × (index − 1439).
        /// </summary>
        public static string CachedString1439()
        {
            string strTemp = StringCache[1439];
            return strTemp ?? LoadString(1439, 56697, 47);
        }

        public static string CachedString1440()
        {
            string strTemp = StringCache[1440];
            // 56744 = 56697 + 47.
            return strTemp ?? LoadString(1440, 56744, 47);
        }

        public static string CachedString1441()
        {
            string strTemp = StringCache[1441];
            // 56791 = 56697 + 94.
            return strTemp ?? LoadString(1441, 56791, 47);
        }

        public static string CachedString1442()
        {
            string strTemp = StringCache[1442];
            return strTemp ?? LoadString(1442, 56838, 47);
        }

        public static string CachedString1443()
        {
            string strTemp = StringCache[1443];
            // 56885 = 56697 + 47 × 4 = 56697 + 188.
            return strTemp ?? LoadString(1443, 56885, 47);
        }

        public static string CachedString1444()
        {
            string strTemp = StringCache[1444];
            return strTemp ?? LoadString(1444, 56932, 47);
        }

        public static string CachedString1445()
        {
            string strTemp = StringCache[1445];
            // 56979 = 56697 + 282, six spans in.
            return strTemp ?? LoadString(1445, 56979, 47);
        }

        public static string CachedString1446()
        {
            string strTemp = StringCache[1446];
            return strTemp ?? LoadString(1446, 57026, 47);
        }

        public static string CachedString1447()
        {
            string strTemp = StringCache[1447];
            // 57073 = 56697 + 376.
            return strTemp ?? LoadString(1447, 57073, 47);
        }

        public static string CachedString1448()
        {
            string strTemp = StringCache[1448];
            return strTemp ?? LoadString(1448, 57120, 47);
        }

        public static string CachedString1449()
        {
            string strTemp = StringCache[1449];
            // 57167 = 56697 + 470, ten spans in.
            return strTemp ?? LoadString(1449, 57167, 47);
        }

        public static string CachedString1450()
        {
            string strTemp = StringCache[1450];
            return strTemp ?? LoadString(1450, 57214, 47);
        }

        public static string CachedString1451()
        {
            string strTemp = StringCache[1451];
            // 57261 = 56697 + 564.
            return strTemp ?? LoadString(1451, 57261, 47);
        }

        /// <summary>
        /// This is the last entry of the 47 run. 57308 + 47 = 57355, so the run covers 14 × 47 =
        /// 658 units.
        /// </summary>
        public static string CachedString1452()
        {
            string strTemp = StringCache[1452];
            return strTemp ?? LoadString(1452, 57308, 47);
        }

        /// <summary>
        /// Four entries, 1453 to 1456, use length 46 starting at 57355.
        /// </summary>
        public static string CachedString1453()
        {
            string strTemp = StringCache[1453];
            return strTemp ?? LoadString(1453, 57355, 46);
        }

        public static string CachedString1454()
        {
            string strTemp = StringCache[1454];
            // 57401 = 57355 + 46.
            return strTemp ?? LoadString(1454, 57401, 46);
        }

        public static string CachedString1455()
        {
            string strTemp = StringCache[1455];
            // 57447 = 57355 + 92.
            return strTemp ?? LoadString(1455, 57447, 46);
        }

        public static string CachedString1456()
        {
            string strTemp = StringCache[1456];
            // 57493 + 46 = 57539, which ends the 46 group.
            return strTemp ?? LoadString(1456, 57493, 46);
        }

        /// <summary>
        /// Entry 1457 stands alone with length 44, followed by two entries of length 43.
        /// </summary>
        public static string CachedString1457()
        {
            string strTemp = StringCache[1457];
            // 57539 + 44 = 57583, which is where 1458 begins.
            return strTemp ?? LoadString(1457, 57539, 44);
        }

        public static string CachedString1458()
        {
            string strTemp = StringCache[1458];
            // 57583 + 43 = 57626.
            return strTemp ?? LoadString(1458, 57583, 43);
        }

        public static string CachedString1459()
        {
            string strTemp = StringCache[1459];
            // 57626 + 43 = 57669, which is where the 49 run begins.
            return strTemp ?? LoadString(1459, 57626, 43);
        }

        /// <summary>
        /// This starts the 49-length run, nineteen entries from 1460 to 1478, where the offset is
        /// 57669 + 49 × (index − 1460).
        /// </summary>
        public static string CachedString1460()
        {
            string strTemp = StringCache[1460];
            return strTemp ?? LoadString(1460, 57669, 49);
        }

        public static string CachedString1461()
        {
            string strTemp = StringCache[1461];
            // 57718 = 57669 + 49.
            return strTemp ?? LoadString(1461, 57718, 49);
        }

        public static string CachedString1462()
        {
            string strTemp = StringCache[1462];
            // 57767 = 57669 + 98.
            return strTemp ?? LoadString(1462, 57767, 49);
        }

        public static string CachedString1463()
        {
            string strTemp = StringCache[1463];
            return strTemp ?? LoadString(1463, 57816, 49);
        }

        public static string CachedString1464()
        {
            string strTemp = StringCache[1464];
            // 57865 = 57669 + 49 × 4 = 57669 + 196.
            return strTemp ?? LoadString(1464, 57865, 49);
        }

        public static string CachedString1465()
        {
            string strTemp = StringCache[1465];
            return strTemp ?? LoadString(1465, 57914, 49);
        }

        public static string CachedString1466()
        {
            string strTemp = StringCache[1466];
            // 57963 = 57669 + 294, six spans in.
            return strTemp ?? LoadString(1466, 57963, 49);
        }

        public static string CachedString1467()
        {
            string strTemp = StringCache[1467];
            return strTemp ?? LoadString(1467, 58012, 49);
        }

        public static string CachedString1468()
        {
            string strTemp = StringCache[1468];
            // 58061 = 57669 + 392.
            return strTemp ?? LoadString(1468, 58061, 49);
        }

        public static string CachedString1469()
        {
            string strTemp = StringCache[1469];
            return strTemp ?? LoadString(1469, 58110, 49);
        }

        public static string CachedString1470()
        {
            string strTemp = StringCache[1470];
            // 58159 = 57669 + 490, ten spans in.
            return strTemp ?? LoadString(1470, 58159, 49);
        }

        public static string CachedString1471()
        {
            string strTemp = StringCache[1471];
            return strTemp ?? LoadString(1471, 58208, 49);
        }

        public static string CachedString1472()
        {
            string strTemp = StringCache[1472];
            // 58257 = 57669 + 588.
            return strTemp ?? LoadString(1472, 58257, 49);
        }

        public static string CachedString1473()
        {
            string strTemp = StringCache[1473];
            return strTemp ?? LoadString(1473, 58306, 49);
        }

        public static string CachedString1474()
        {
            string strTemp = StringCache[1474];
            // 58355 = 57669 + 686.
            return strTemp ?? LoadString(1474, 58355, 49);
        }

        public static string CachedString1475()
        {
            string strTemp = StringCache[1475];
            return strTemp ?? LoadString(1475, 58404, 49);
        }

        public static string CachedString1476()
        {
            string strTemp = StringCache[1476];
            // 58453 = 57669 + 784, sixteen spans in.
            return strTemp ?? LoadString(1476, 58453, 49);
        }

        public static string CachedString1477()
        {
            string strTemp = StringCache[1477];
            return strTemp ?? LoadString(1477, 58502, 49);
        }

        /// <summary>
        /// This is the last entry of the 49 run. 58551 + 49 = 58600, so the run covers 19 × 49 =
        /// 931 units.
        /// </summary>
        public static string CachedString1478()
        {
            string strTemp = StringCache[1478];
            return strTemp ?? LoadString(1478, 58551, 49);
        }

        /// <summary>
        /// This starts the 59-length run, eighteen entries from 1479 to 1496, where the offset is
        /// 58600 + 59 × (index − 1479).
        /// </summary>
        public static string CachedString1479()
        {
            string strTemp = StringCache[1479];
            return strTemp ?? LoadString(1479, 58600, 59);
        }

        public static string CachedString1480()
        {
            string strTemp = StringCache[1480];
            // 58659 = 58600 + 59.
            return strTemp ?? LoadString(1480, 58659, 59);
        }

        public static string CachedString1481()
        {
            string strTemp = StringCache[1481];
            // 58718 = 58600 + 118.
            return strTemp ?? LoadString(1481, 58718, 59);
        }

        public static string CachedString1482()
        {
            string strTemp = StringCache[1482];
            return strTemp ?? LoadString(1482, 58777, 59);
        }

        public static string CachedString1483()
        {
            string strTemp = StringCache[1483];
            // 58836 = 58600 + 236, four spans in.
            return strTemp ?? LoadString(1483, 58836, 59);
        }

        public static string CachedString1484()
        {
            string strTemp = StringCache[1484];
            return strTemp ?? LoadString(1484, 58895, 59);
        }

        public static string CachedString1485()
        {
            string strTemp = StringCache[1485];
            // 58954 = 58600 + 354.
            return strTemp ?? LoadString(1485, 58954, 59);
        }

        public static string CachedString1486()
        {
            string strTemp = StringCache[1486];
            return strTemp ?? LoadString(1486, 59013, 59);
        }

        public static string CachedString1487()
        {
            string strTemp = StringCache[1487];
            // 59072 = 58600 + 472, eight spans in.
            return strTemp ?? LoadString(1487, 59072, 59);
        }

        public static string CachedString1488()
        {
            string strTemp = StringCache[1488];
            return strTemp ?? LoadString(1488, 59131, 59);
        }

        public static string CachedString1489()
        {
            string strTemp = StringCache[1489];
            // 59190 = 58600 + 590.
            return strTemp ?? LoadString(1489, 59190, 59);
        }

        public static string CachedString1490()
        {
            string strTemp = StringCache[1490];
            return strTemp ?? LoadString(1490, 59249, 59);
        }

        public static string CachedString1491()
        {
            string strTemp = StringCache[1491];
            // 59308 = 58600 + 708.
            return strTemp ?? LoadString(1491, 59308, 59);
        }

        public static string CachedString1492()
        {
            string strTemp = StringCache[1492];
            return strTemp ?? LoadString(1492, 59367, 59);
        }

        public static string CachedString1493()
        {
            string strTemp = StringCache[1493];
            // 59426 = 58600 + 826, fourteen spans in.
            return strTemp ?? LoadString(1493, 59426, 59);
        }

        public static string CachedString1494()
        {
            string strTemp = StringCache[1494];
            return strTemp ?? LoadString(1494, 59485, 59);
        }

        public static string CachedString1495()
        {
            string strTemp = StringCache[1495];
            // 59544 = 58600 + 944.
            return strTemp ?? LoadString(1495, 59544, 59);
        }

        /// <summary>
        /// This is the last entry of the 59 run. 59603 + 59 = 59662, so the run covers 18 × 59 =
        /// 1062 units.
        /// </summary>
        public static string CachedString1496()
        {
            string strTemp = StringCache[1496];
            return strTemp ?? LoadString(1496, 59603, 59);
        }

        /// <summary>
        /// This starts the 58-length run, nineteen entries from 1497 to 1515, where the offset is
        /// 59662 + 58 × (index − 1497).
        /// </summary>
        public static string CachedString1497()
        {
            string strTemp = StringCache[1497];
            return strTemp ?? LoadString(1497, 59662, 58);
        }

        public static string CachedString1498()
        {
            string strTemp = StringCache[1498];
            // 59720 = 59662 + 58.
            return strTemp ?? LoadString(1498, 59720, 58);
        }

        public static string CachedString1499()
        {
            string strTemp = StringCache[1499];
            // 59778 = 59662 + 116.
            return strTemp ?? LoadString(1499, 59778, 58);
        }

        public static string CachedString1500()
        {
            string strTemp = StringCache[1500];
            // 59836 = 59662 + 174.
            return strTemp ?? LoadString(1500, 59836, 58);
        }

        public static string CachedString1501()
        {
            string strTemp = StringCache[1501];
            return strTemp ?? LoadString(1501, 59894, 58);
        }

        public static string CachedString1502()
        {
            string strTemp = StringCache[1502];
            // 59952 = 59662 + 290, five spans in.
            return strTemp ?? LoadString(1502, 59952, 58);
        }

        public static string CachedString1503()
        {
            string strTemp = StringCache[1503];
            return strTemp ?? LoadString(1503, 60010, 58);
        }

        public static string CachedString1504()
        {
            string strTemp = StringCache[1504];
            // 60068 = 59662 + 406.
            return strTemp ?? LoadString(1504, 60068, 58);
        }

        public static string CachedString1505()
        {
            string strTemp = StringCache[1505];
            return strTemp ?? LoadString(1505, 60126, 58);
        }

        public static string CachedString1506()
        {
            string strTemp = StringCache[1506];
            // 60184 = 59662 + 522, nine spans in.
            return strTemp ?? LoadString(1506, 60184, 58);
        }

        public static string CachedString1507()
        {
            string strTemp = StringCache[1507];
            return strTemp ?? LoadString(1507, 60242, 58);
        }

        public static string CachedString1508()
        {
            string strTemp = StringCache[1508];
            // 60300 = 59662 + 638.
            return strTemp ?? LoadString(1508, 60300, 58);
        }

        public static string CachedString1509()
        {
            string strTemp = StringCache[1509];
            return strTemp ?? LoadString(1509, 60358, 58);
        }

        public static string CachedString1510()
        {
            string strTemp = StringCache[1510];
            // 60416 = 59662 + 754.
            return strTemp ?? LoadString(1510, 60416, 58);
        }

        public static string CachedString1511()
        {
            string strTemp = StringCache[1511];
            return strTemp ?? LoadString(1511, 60474, 58);
        }

        public static string CachedString1512()
        {
            string strTemp = StringCache[1512];
            // 60532 = 59662 + 870, fifteen spans in.
            return strTemp ?? LoadString(1512, 60532, 58);
        }

        public static string CachedString1513()
        {
            string strTemp = StringCache[1513];
            return strTemp ?? LoadString(1513, 60590, 58);
        }

        public static string CachedString1514()
        {
            string strTemp = StringCache[1514];
            // 60648 = 59662 + 986.
            return strTemp ?? LoadString(1514, 60648, 58);
        }

        /// <summary>
        /// This is the last entry of the 58 run. 60706 + 58 = 60764, so the run covers 19 × 58 =
        /// 1102 units.
        /// </summary>
        public static string CachedString1515()
        {
            string strTemp = StringCache[1515];
            return strTemp ?? LoadString(1515, 60706, 58);
        }

        /// <summary>
        /// The lengths stop repeating here: 89, 87, 83, 83, 81 and 101 for entries 1516 to 1521.
        /// Each of these offsets has to be added up one at a time instead of taken from a run
        /// formula.
        /// </summary>
        public static string CachedString1516()
        {
            string strTemp = StringCache[1516];
            // This span covers 60764 up to 60853.
            return strTemp ?? LoadString(1516, 60764, 89);
        }

        public static string CachedString1517()
        {
            string strTemp = StringCache[1517];
            // 60853 + 87 = 60940.
            return strTemp ?? LoadString(1517, 60853, 87);
        }

        public static string CachedString1518()
        {
            string strTemp = StringCache[1518];
            // 60940 + 83 = 61023.
            return strTemp ?? LoadString(1518, 60940, 83);
        }

        public static string CachedString1519()
        {
            string strTemp = StringCache[1519];
            // 61023 + 83 = 61106.
            return strTemp ?? LoadString(1519, 61023, 83);
        }

        public static string CachedString1520()
        {
            string strTemp = StringCache[1520];
            // 61106 + 81 = 61187.
            return strTemp ?? LoadString(1520, 61106, 81);
        }

        public static string CachedString1521()
        {
            string strTemp = StringCache[1521];
            // 61187 + 101 = 61288, which is where the 73 run begins.
            return strTemp ?? LoadString(1521, 61187, 101);
        }

        /// <summary>
        /// Eight entries, 1522 to 1529, use length 73 with offset 61288 + 73 × (index − 1522).
        /// </summary>
        public static string CachedString1522()
        {
            string strTemp = StringCache[1522];
            return strTemp ?? LoadString(1522, 61288, 73);
        }

        public static string CachedString1523()
        {
            string strTemp = StringCache[1523];
            // 61361 = 61288 + 73.
            return strTemp ?? LoadString(1523, 61361, 73);
        }

        public static string CachedString1524()
        {
            string strTemp = StringCache[1524];
            // 61434 = 61288 + 146.
            return strTemp ?? LoadString(1524, 61434, 73);
        }

        public static string CachedString1525()
        {
            string strTemp = StringCache[1525];
            return strTemp ?? LoadString(1525, 61507, 73);
        }

        public static string CachedString1526()
        {
            string strTemp = StringCache[1526];
            // 61580 = 61288 + 292, four spans in.
            return strTemp ?? LoadString(1526, 61580, 73);
        }

        public static string CachedString1527()
        {
            string strTemp = StringCache[1527];
            return strTemp ?? LoadString(1527, 61653, 73);
        }

        public static string CachedString1528()
        {
            string strTemp = StringCache[1528];
            // 61726 = 61288 + 438.
            return strTemp ?? LoadString(1528, 61726, 73);
        }

        public static string CachedString1529()
        {
            string strTemp = StringCache[1529];
            // 61799 + 73 = 61872, which closes the run after 8 × 73 = 584 units.
            return strTemp ?? LoadString(1529, 61799, 73);
        }

        /// <summary>
        /// Five entries, 1530 to 1534, use length 69 with offset 61872 + 69 × (index − 1530).
        /// </summary>
        public static string CachedString1530()
        {
            string strTemp = StringCache[1530];
            return strTemp ?? LoadString(1530, 61872, 69);
        }

        public static string CachedString1531()
        {
            string strTemp = StringCache[1531];
            // 61941 = 61872 + 69.
            return strTemp ?? LoadString(1531, 61941, 69);
        }

        public static string CachedString1532()
        {
            string strTemp = StringCache[1532];
            // 62010 = 61872 + 138.
            return strTemp ?? LoadString(1532, 62010, 69);
        }

        public static string CachedString1533()
        {
            string strTemp = StringCache[1533];
            return strTemp ?? LoadString(1533, 62079, 69);
        }

        public static string CachedString1534()
        {
            string strTemp = StringCache[1534];
            // 62148 + 69 = 62217, which ends the 69 group after 345 units.
            return strTemp ?? LoadString(1534, 62148, 69);
        }

        /// <summary>
        /// Eleven entries, 1535 to 1545, use length 65 with offset 62217 + 65 × (index − 1535).
        /// </summary>
        public static string CachedString1535()
        {
            string strTemp = StringCache[1535];
            return strTemp ?? LoadString(1535, 62217, 65);
        }

        public static string CachedString1536()
        {
            string strTemp = StringCache[1536];
            // 62282 = 62217 + 65.
            return strTemp ?? LoadString(1536, 62282, 65);
        }

        public static string CachedString1537()
        {
            string strTemp = StringCache[1537];
            // 62347 = 62217 + 130.
            return strTemp ?? LoadString(1537, 62347, 65);
        }

        public static string CachedString1538()
        {
            string strTemp = StringCache[1538];
            return strTemp ?? LoadString(1538, 62412, 65);
        }

        public static string CachedString1539()
        {
            string strTemp = StringCache[1539];
            // 62477 = 62217 + 260, four spans in.
            return strTemp ?? LoadString(1539, 62477, 65);
        }

        public static string CachedString1540()
        {
            string strTemp = StringCache[1540];
            return strTemp ?? LoadString(1540, 62542, 65);
        }

        public static string CachedString1541()
        {
            string strTemp = StringCache[1541];
            // 62607 = 62217 + 390.
            return strTemp ?? LoadString(1541, 62607, 65);
        }

        public static string CachedString1542()
        {
            string strTemp = StringCache[1542];
            return strTemp ?? LoadString(1542, 62672, 65);
        }

        public static string CachedString1543()
        {
            string strTemp = StringCache[1543];
            // 62737 = 62217 + 520, eight spans in.
            return strTemp ?? LoadString(1543, 62737, 65);
        }

        public static string CachedString1544()
        {
            string strTemp = StringCache[1544];
            return strTemp ?? LoadString(1544, 62802, 65);
        }

        public static string CachedString1545()
        {
            string strTemp = StringCache[1545];
            // 62867 + 65 = 62932, which closes the 65 run after 11 × 65 = 715 units.
            return strTemp ?? LoadString(1545, 62867, 65);
        }

        /// <summary>
        /// Three entries of length 37 come next, followed by three of length 35, covering entries
        /// 1546 to 1551.
        /// </summary>
        public static string CachedString1546()
        {
            string strTemp = StringCache[1546];
            return strTemp ?? LoadString(1546, 62932, 37);
        }

        public static string CachedString1547()
        {
            string strTemp = StringCache[1547];
            // 62969 = 62932 + 37.
            return strTemp ?? LoadString(1547, 62969, 37);
        }

        public static string CachedString1548()
        {
            string strTemp = StringCache[1548];
            // 63006 + 37 = 63043, which is where the 35 group starts.
            return strTemp ?? LoadString(1548, 63006, 37);
        }

        public static string CachedString1549()
        {
            string strTemp = StringCache[1549];
            return strTemp ?? LoadString(1549, 63043, 35);
        }

        public static string CachedString1550()
        {
            string strTemp = StringCache[1550];
            // 63078 = 63043 + 35.
            return strTemp ?? LoadString(1550, 63078, 35);
        }

        public static string CachedString1551()
        {
            string strTemp = StringCache[1551];
            // 63113 + 35 = 63148.
            return strTemp ?? LoadString(1551, 63113, 35);
        }

        public static string CachedString1552()
        {
            string strTemp = StringCache[1552];
            // 63148 + 36 = 63184.
            return strTemp ?? LoadString(1552, 63148, 36);
        }

        public static string CachedString1553()
        {
            string strTemp = StringCache[1553];
            // 63184 + 40 = 63224.
            return strTemp ?? LoadString(1553, 63184, 40);
        }

        public static string CachedString1554()
        {
            string strTemp = StringCache[1554];
            // 63224 + 40 = 63264.
            return strTemp ?? LoadString(1554, 63224, 40);
        }

        public static string CachedString1555()
        {
            string strTemp = StringCache[1555];
            // 63264 + 38 = 63302.
            return strTemp ?? LoadString(1555, 63264, 38);
        }

        public static string CachedString1556()
        {
            string strTemp = StringCache[1556];
            // 63302 + 26 = 63328.
            return strTemp ?? LoadString(1556, 63302, 26);
        }

        public static string CachedString1557()
        {
            string strTemp = StringCache[1557];
            // 63328 + 27 = 63355.
            return strTemp ?? LoadString(1557, 63328, 27);
        }

        public static string CachedString1558()
        {
            string strTemp = StringCache[1558];
            // 63355 + 24 = 63379.
            return strTemp ?? LoadString(1558, 63355, 24);
        }

        /// <summary>
        /// Three entries, 1559 to 1561, use length 76, starting at 63379.
        /// </summary>
        public static string CachedString1559()
        {
            string strTemp = StringCache[1559];
            return strTemp ?? LoadString(1559, 63379, 76);
        }

        public static string CachedString1560()
        {
            string strTemp = StringCache[1560];
            // 63455 + 76 = 63531.
            return strTemp ?? LoadString(1560, 63455, 76);
        }

        public static string CachedString1561()
        {
            string strTemp = StringCache[1561];
            // 63531 + 76 = 63607.
            return strTemp ?? LoadString(1561, 63531, 76);
        }

        public static string CachedString1562()
        {
            string strTemp = StringCache[1562];
            // 63607 + 79 = 63686.
            return strTemp ?? LoadString(1562, 63607, 79);
        }

        public static string CachedString1563()
        {
            string strTemp = StringCache[1563];
            // 63686 + 80 = 63766.
            return strTemp ?? LoadString(1563, 63686, 80);
        }

        public static string CachedString1564()
        {
            string strTemp = StringCache[1564];
            // 63766 + 80 = 63846.
            return strTemp ?? LoadString(1564, 63766, 80);
        }

        public static string CachedString1565()
        {
            string strTemp = StringCache[1565];
            // 63846 + 85 = 63931.
            return strTemp ?? LoadString(1565, 63846, 85);
        }

        /// <summary>
        /// Length 103 is the largest passed by any accessor in this class.
        /// </summary>
        public static string CachedString1566()
        {
            string strTemp = StringCache[1566];
            // 63931 + 103 = 64034.
            return strTemp ?? LoadString(1566, 63931, 103);
        }

        public static string CachedString1567()
        {
            string strTemp = StringCache[1567];
            // 64034 + 41 = 64075.
            return strTemp ?? LoadString(1567, 64034, 41);
        }

        public static string CachedString1568()
        {
            string strTemp = StringCache[1568];
            return strTemp ?? LoadString(1568, 64075, 41);
        }

        public static string CachedString1569()
        {
            string strTemp = StringCache[1569];
            // 64116 + 39 = 64155.
            return strTemp ?? LoadString(1569, 64116, 39);
        }

        public static string CachedString1570()
        {
            string strTemp = StringCache[1570];
            // 64155 + 42 = 64197.
            return strTemp ?? LoadString(1570, 64155, 42);
        }

        public static string CachedString1571()
        {
            string strTemp = StringCache[1571];
            return strTemp ?? LoadString(1571, 64197, 42);
        }

        public static string CachedString1572()
        {
            string strTemp = StringCache[1572];
            // 64239 + 86 = 64325.
            return strTemp ?? LoadString(1572, 64239, 86);
        }

        public static string CachedString1573()
        {
            string strTemp = StringCache[1573];
            // 64325 + 93 = 64418.
            return strTemp ?? LoadString(1573, 64325, 93);
        }

        /// <summary>
        /// From here on the lengths vary from entry to entry. Apart from a few neighbours that
        /// share a length, each offset follows only from the one before it.
        /// </summary>
        public static string CachedString1574()
        {
            string strTemp = StringCache[1574];
            // 64418 + 8 = 64426.
            return strTemp ?? LoadString(1574, 64418, 8);
        }

        public static string CachedString1575()
        {
            string strTemp = StringCache[1575];
            return strTemp ?? LoadString(1575, 64426, 8);
        }

        public static string CachedString1576()
        {
            string strTemp = StringCache[1576];
            // 64434 + 27 = 64461.
            return strTemp ?? LoadString(1576, 64434, 27);
        }

        public static string CachedString1577()
        {
            string strTemp = StringCache[1577];
            return strTemp ?? LoadString(1577, 64461, 23);
        }

        public static string CachedString1578()
        {
            string strTemp = StringCache[1578];
            // 64484 + 36 = 64520.
            return strTemp ?? LoadString(1578, 64484, 36);
        }

        public static string CachedString1579()
        {
            string strTemp = StringCache[1579];
            return strTemp ?? LoadString(1579, 64520, 32);
        }

        public static string CachedString1580()
        {
            string strTemp = StringCache[1580];
            // 64552 + 5 = 64557.
            return strTemp ?? LoadString(1580, 64552, 5);
        }

        public static string CachedString1581()
        {
            string strTemp = StringCache[1581];
            return strTemp ?? LoadString(1581, 64557, 11);
        }

        public static string CachedString1582()
        {
            string strTemp = StringCache[1582];
            // 64568 + 31 = 64599.
            return strTemp ?? LoadString(1582, 64568, 31);
        }

        public static string CachedString1583()
        {
            string strTemp = StringCache[1583];
            return strTemp ?? LoadString(1583, 64599, 36);
        }

        public static string CachedString1584()
        {
            string strTemp = StringCache[1584];
            // 64635 + 14 = 64649.
            return strTemp ?? LoadString(1584, 64635, 14);
        }

        public static string CachedString1585()
        {
            string strTemp = StringCache[1585];
            return strTemp ?? LoadString(1585, 64649, 3);
        }

        public static string CachedString1586()
        {
            string strTemp = StringCache[1586];
            // 64652 + 52 = 64704.
            return strTemp ?? LoadString(1586, 64652, 52);
        }

        public static string CachedString1587()
        {
            string strTemp = StringCache[1587];
            return strTemp ?? LoadString(1587, 64704, 2);
        }

        public static string CachedString1588()
        {
            string strTemp = StringCache[1588];
            // 64706 + 22 = 64728.
            return strTemp ?? LoadString(1588, 64706, 22);
        }

        /// <summary>
        /// Length 1 is the smallest here, and only this entry and 1647 use it.
        /// </summary>
        public static string CachedString1589()
        {
            string strTemp = StringCache[1589];
            // 64728 + 1 = 64729.
            return strTemp ?? LoadString(1589, 64728, 1);
        }

        public static string CachedString1590()
        {
            string strTemp = StringCache[1590];
            return strTemp ?? LoadString(1590, 64729, 2);
        }

        public static string CachedString1591()
        {
            string strTemp = StringCache[1591];
            // 64731 + 3 = 64734.
            return strTemp ?? LoadString(1591, 64731, 3);
        }

        public static string CachedString1592()
        {
            string strTemp = StringCache[1592];
            return strTemp ?? LoadString(1592, 64734, 2);
        }

        public static string CachedString1593()
        {
            string strTemp = StringCache[1593];
            // 64736 + 41 = 64777.
            return strTemp ?? LoadString(1593, 64736, 41);
        }

        public static string CachedString1594()
        {
            string strTemp = StringCache[1594];
            return strTemp ?? LoadString(1594, 64777, 15);
        }

        public static string CachedString1595()
        {
            string strTemp = StringCache[1595];
            // 64792 + 67 = 64859.
            return strTemp ?? LoadString(1595, 64792, 67);
        }

        public static string CachedString1596()
        {
            string strTemp = StringCache[1596];
            return strTemp ?? LoadString(1596, 64859, 39);
        }

        public static string CachedString1597()
        {
            string strTemp = StringCache[1597];
            // 64898 + 3 = 64901.
            return strTemp ?? LoadString(1597, 64898, 3);
        }

        public static string CachedString1598()
        {
            string strTemp = StringCache[1598];
            return strTemp ?? LoadString(1598, 64901, 30);
        }

        public static string CachedString1599()
        {
            string strTemp = StringCache[1599];
            // 64931 + 53 = 64984.
            return strTemp ?? LoadString(1599, 64931, 53);
        }

        public static string CachedString1600()
        {
            string strTemp = StringCache[1600];
            // 64984 + 29 = 65013.
            return strTemp ?? LoadString(1600, 64984, 29);
        }

        public static string CachedString1601()
        {
            string strTemp = StringCache[1601];
            return strTemp ?? LoadString(1601, 65013, 29);
        }

        public static string CachedString1602()
        {
            string strTemp = StringCache[1602];
            return strTemp ?? LoadString(1602, 65042, 27);
        }

        public static string CachedString1603()
        {
            string strTemp = StringCache[1603];
            // 65069 + 6 = 65075.
            return strTemp ?? LoadString(1603, 65069, 6);
        }

        public static string CachedString1604()
        {
            string strTemp = StringCache[1604];
            return strTemp ?? LoadString(1604, 65075, 10);
        }

        public static string CachedString1605()
        {
            string strTemp = StringCache[1605];
            // 65085 + 10 = 65095.
            return strTemp ?? LoadString(1605, 65085, 10);
        }

        public static string CachedString1606()
        {
            string strTemp = StringCache[1606];
            return strTemp ?? LoadString(1606, 65095, 18);
        }

        public static string CachedString1607()
        {
            string strTemp = StringCache[1607];
            // 65113 + 30 = 65143.
            return strTemp ?? LoadString(1607, 65113, 30);
        }

        public static string CachedString1608()
        {
            string strTemp = StringCache[1608];
            return strTemp ?? LoadString(1608, 65143, 31);
        }

        public static string CachedString1609()
        {
            string strTemp = StringCache[1609];
            // 65174 + 8 = 65182.
            return strTemp ?? LoadString(1609, 65174, 8);
        }

        public static string CachedString1610()
        {
            string strTemp = StringCache[1610];
            return strTemp ?? LoadString(1610, 65182, 25);
        }

        public static string CachedString1611()
        {
            string strTemp = StringCache[1611];
            // 65207 + 19 = 65226.
            return strTemp ?? LoadString(1611, 65207, 19);
        }

        public static string CachedString1612()
        {
            string strTemp = StringCache[1612];
            return strTemp ?? LoadString(1612, 65226, 23);
        }

        public static string CachedString1613()
        {
            string strTemp = StringCache[1613];
            // 65249 + 40 = 65289.
            return strTemp ?? LoadString(1613, 65249, 40);
        }

        public static string CachedString1614()
        {
            string strTemp = StringCache[1614];
            return strTemp ?? LoadString(1614, 65289, 20);
        }

        public static string CachedString1615()
        {
            string strTemp = StringCache[1615];
            // 65309 + 12 = 65321.
            return strTemp ?? LoadString(1615, 65309, 12);
        }

        public static string CachedString1616()
        {
            string strTemp = StringCache[1616];
            return strTemp ?? LoadString(1616, 65321, 25);
        }

        public static string CachedString1617()
        {
            string strTemp = StringCache[1617];
            // 65346 + 36 = 65382.
            return strTemp ?? LoadString(1617, 65346, 36);
        }

        public static string CachedString1618()
        {
            string strTemp = StringCache[1618];
            return strTemp ?? LoadString(1618, 65382, 5);
        }

        public static string CachedString1619()
        {
            string strTemp = StringCache[1619];
            // 65387 + 11 = 65398.
            return strTemp ?? LoadString(1619, 65387, 11);
        }

        public static string CachedString1620()
        {
            string strTemp = StringCache[1620];
            return strTemp ?? LoadString(1620, 65398, 28);
        }

        public static string CachedString1621()
        {
            string strTemp = StringCache[1621];
            // 65426 + 63 = 65489, the longest span in this stretch.
            return strTemp ?? LoadString(1621, 65426, 63);
        }

        public static string CachedString1622()
        {
            string strTemp = StringCache[1622];
            return strTemp ?? LoadString(1622, 65489, 32);
        }

        public static string CachedString1623()
        {
            string strTemp = StringCache[1623];
            // 65521 + 20 = 65541.
            return strTemp ?? LoadString(1623, 65521, 20);
        }

        public static string CachedString1624()
        {
            string strTemp = StringCache[1624];
            return strTemp ?? LoadString(1624, 65541, 20);
        }

        public static string CachedString1625()
        {
            string strTemp = StringCache[1625];
            // 65561 + 26 = 65587.
            return strTemp ?? LoadString(1625, 65561, 26);
        }

        public static string CachedString1626()
        {
            string strTemp = StringCache[1626];
            return strTemp ?? LoadString(1626, 65587, 38);
        }

        public static string CachedString1627()
        {
            string strTemp = StringCache[1627];
            // 65625 + 15 = 65640.
            return strTemp ?? LoadString(1627, 65625, 15);
        }

        public static string CachedString1628()
        {
            string strTemp = StringCache[1628];
            return strTemp ?? LoadString(1628, 65640, 29);
        }

        public static string CachedString1629()
        {
            string strTemp = StringCache[1629];
            // 65669 + 35 = 65704.
            return strTemp ?? LoadString(1629, 65669, 35);
        }

        public static string CachedString1630()
        {
            string strTemp = StringCache[1630];
            return strTemp ?? LoadString(1630, 65704, 23);
        }

        public static string CachedString1631()
        {
            string strTemp = StringCache[1631];
            // 65727 + 23 = 65750.
            return strTemp ?? LoadString(1631, 65727, 23);
        }

        public static string CachedString1632()
        {
            string strTemp = StringCache[1632];
            return strTemp ?? LoadString(1632, 65750, 29);
        }

        public static string CachedString1633()
        {
            string strTemp = StringCache[1633];
            // 65779 + 41 = 65820.
            return strTemp ?? LoadString(1633, 65779, 41);
        }

        public static string CachedString1634()
        {
            string strTemp = StringCache[1634];
            return strTemp ?? LoadString(1634, 65820, 32);
        }

        public static string CachedString1635()
        {
            string strTemp = StringCache[1635];
            // 65852 + 17 = 65869.
            return strTemp ?? LoadString(1635, 65852, 17);
        }

        public static string CachedString1636()
        {
            string strTemp = StringCache[1636];
            return strTemp ?? LoadString(1636, 65869, 23);
        }

        public static string CachedString1637()
        {
            string strTemp = StringCache[1637];
            // 65892 + 4 = 65896.
            return strTemp ?? LoadString(1637, 65892, 4);
        }

        public static string CachedString1638()
        {
            string strTemp = StringCache[1638];
            return strTemp ?? LoadString(1638, 65896, 21);
        }

        public static string CachedString1639()
        {
            string strTemp = StringCache[1639];
            // 65917 + 3 = 65920.
            return strTemp ?? LoadString(1639, 65917, 3);
        }

        public static string CachedString1640()
        {
            string strTemp = StringCache[1640];
            return strTemp ?? LoadString(1640, 65920, 4);
        }

        public static string CachedString1641()
        {
            string strTemp = StringCache[1641];
            // 65924 + 25 = 65949.
            return strTemp ?? LoadString(1641, 65924, 25);
        }

        public static string CachedString1642()
        {
            string strTemp = StringCache[1642];
            return strTemp ?? LoadString(1642, 65949, 22);
        }

        public static string CachedString1643()
        {
            string strTemp = StringCache[1643];
            // 65971 + 33 = 66004.
            return strTemp ?? LoadString(1643, 65971, 33);
        }

        public static string CachedString1644()
        {
            string strTemp = StringCache[1644];
            return strTemp ?? LoadString(1644, 66004, 38);
        }

        public static string CachedString1645()
        {
            string strTemp = StringCache[1645];
            // 66042 + 30 = 66072.
            return strTemp ?? LoadString(1645, 66042, 30);
        }

        public static string CachedString1646()
        {
            string strTemp = StringCache[1646];
            return strTemp ?? LoadString(1646, 66072, 7);
        }

        /// <summary>
        /// This is the second length-1 entry. It covers only 66079.
        /// </summary>
        public static string CachedString1647()
        {
            string strTemp = StringCache[1647];
            // 66079 + 1 = 66080.
            return strTemp ?? LoadString(1647, 66079, 1);
        }

        public static string CachedString1648()
        {
            string strTemp = StringCache[1648];
            return strTemp ?? LoadString(1648, 66080, 13);
        }

        public static string CachedString1649()
        {
            string strTemp = StringCache[1649];
            // 66093 + 19 = 66112.
            return strTemp ?? LoadString(1649, 66093, 19);
        }

        public static string CachedString1650()
        {
            string strTemp = StringCache[1650];
            return strTemp ?? LoadString(1650, 66112, 31);
        }

        public static string CachedString1651()
        {
            string strTemp = StringCache[1651];
            // 66143 + 41 = 66184.
            return strTemp ?? LoadString(1651, 66143, 41);
        }

        public static string CachedString1652()
        {
            string strTemp = StringCache[1652];
            return strTemp ?? LoadString(1652, 66184, 11);
        }

        public static string CachedString1653()
        {
            string strTemp = StringCache[1653];
            // 66195 + 11 = 66206.
            return strTemp ?? LoadString(1653, 66195, 11);
        }

        public static string CachedString1654()
        {
            string strTemp = StringCache[1654];
            return strTemp ?? LoadString(1654, 66206, 18);
        }

        public static string CachedString1655()
        {
            string strTemp = StringCache[1655];
            // 66224 + 32 = 66256.
            return strTemp ?? LoadString(1655, 66224, 32);
        }

        public static string CachedString1656()
        {
            string strTemp = StringCache[1656];
            return strTemp ?? LoadString(1656, 66256, 2);
        }

        public static string CachedString1657()
        {
            string strTemp = StringCache[1657];
            // 66258 + 15 = 66273.
            return strTemp ?? LoadString(1657, 66258, 15);
        }

        public static string CachedString1658()
        {
            string strTemp = StringCache[1658];
            return strTemp ?? LoadString(1658, 66273, 21);
        }

        public static string CachedString1659()
        {
            string strTemp = StringCache[1659];
            // 66294 + 21 = 66315.
            return strTemp ?? LoadString(1659, 66294, 21);
        }

        public static string CachedString1660()
        {
            string strTemp = StringCache[1660];
            return strTemp ?? LoadString(1660, 66315, 22);
        }

        public static string CachedString1661()
        {
            string strTemp = StringCache[1661];
            // 66337 + 20 = 66357.
            return strTemp ?? LoadString(1661, 66337, 20);
        }

        public static string CachedString1662()
        {
            string strTemp = StringCache[1662];
            return strTemp ?? LoadString(1662, 66357, 23);
        }

        public static string CachedString1663()
        {
            string strTemp = StringCache[1663];
            // 66380 + 27 = 66407.
            return strTemp ?? LoadString(1663, 66380, 27);
        }

        public static string CachedString1664()
        {
            string strTemp = StringCache[1664];
            return strTemp ?? LoadString(1664, 66407, 8);
        }

        public static string CachedString1665()
        {
            string strTemp = StringCache[1665];
            // 66415 + 17 = 66432.
            return strTemp ?? LoadString(1665, 66415, 17);
        }

        public static string CachedString1666()
        {
            string strTemp = StringCache[1666];
            return strTemp ?? LoadString(1666, 66432, 26);
        }

        public static string CachedString1667()
        {
            string strTemp = StringCache[1667];
            // 66458 + 11 = 66469.
            return strTemp ?? LoadString(1667, 66458, 11);
        }

        public static string CachedString1668()
        {
            string strTemp = StringCache[1668];
            return strTemp ?? LoadString(1668, 66469, 12);
        }

        public static string CachedString1669()
        {
            string strTemp = StringCache[1669];
            // 66481 + 14 = 66495.
            return strTemp ?? LoadString(1669, 66481, 14);
        }

        public static string CachedString1670()
        {
            string strTemp = StringCache[1670];
            return strTemp ?? LoadString(1670, 66495, 31);
        }

        public static string CachedString1671()
        {
            string strTemp = StringCache[1671];
            // 66526 + 4 = 66530.
            return strTemp ?? LoadString(1671, 66526, 4);
        }

        public static string CachedString1672()
        {
            string strTemp = StringCache[1672];
            return strTemp ?? LoadString(1672, 66530, 9);
        }

        public static string CachedString1673()
        {
            string strTemp = StringCache[1673];
            // 66539 + 25 = 66564.
            return strTemp ?? LoadString(1673, 66539, 25);
        }

        public static string CachedString1674()
        {
            string strTemp = StringCache[1674];
            // 66564 + 52 = 66616. Entries 1674 to 1677 pass 52, 56, 51 and 55, which together add
            // up to 214.
            return strTemp ?? LoadString(1674, 66564, 52);
        }

        public static string CachedString1675()
        {
            string strTemp = StringCache[1675];
            return strTemp ?? LoadString(1675, 66616, 56);
        }

        public static string CachedString1676()
        {
            string strTemp = StringCache[1676];
            // 66672 + 51 = 66723.
            return strTemp ?? LoadString(1676, 66672, 51);
        }

        public static string CachedString1677()
        {
            string strTemp = StringCache[1677];
            return strTemp ?? LoadString(1677, 66723, 55);
        }

        public static string CachedString1678()
        {
            string strTemp = StringCache[1678];
            // 66778 + 21 = 66799.
            return strTemp ?? LoadString(1678, 66778, 21);
        }

        public static string CachedString1679()
        {
            string strTemp = StringCache[1679];
            return strTemp ?? LoadString(1679, 66799, 42);
        }

        public static string CachedString1680()
        {
            string strTemp = StringCache[1680];
            // 66841 + 20 = 66861.
            return strTemp ?? LoadString(1680, 66841, 20);
        }

        public static string CachedString1681()
        {
            string strTemp = StringCache[1681];
            return strTemp ?? LoadString(1681, 66861, 36);
        }

        public static string CachedString1682()
        {
            string strTemp = StringCache[1682];
            // 66897 + 13 = 66910.
            return strTemp ?? LoadString(1682, 66897, 13);
        }

        public static string CachedString1683()
        {
            string strTemp = StringCache[1683];
            return strTemp ?? LoadString(1683, 66910, 34);
        }

        public static string CachedString1684()
        {
            string strTemp = StringCache[1684];
            // 66944 + 24 = 66968.
            return strTemp ?? LoadString(1684, 66944, 24);
        }

        public static string CachedString1685()
        {
            string strTemp = StringCache[1685];
            return strTemp ?? LoadString(1685, 66968, 24);
        }

        public static string CachedString1686()
        {
            string strTemp = StringCache[1686];
            // 66992 + 7 = 66999.
            return strTemp ?? LoadString(1686, 66992, 7);
        }

        public static string CachedString1687()
        {
            string strTemp = StringCache[1687];
            return strTemp ?? LoadString(1687, 66999, 8);
        }

        /// <summary>
        /// Entries 1688 and 1689 both pass length 2 and sit side by side, at 67007 and 67009.
        /// </summary>
        public static string CachedString1688()
        {
            string strTemp = StringCache[1688];
            return strTemp ?? LoadString(1688, 67007, 2);
        }

        public static string CachedString1689()
        {
            string strTemp = StringCache[1689];
            return strTemp ?? LoadString(1689, 67009, 2);
        }

        public static string CachedString1690()
        {
            string strTemp = StringCache[1690];
            // 67011 + 4 = 67015.
            return strTemp ?? LoadString(1690, 67011, 4);
        }

        public static string CachedString1691()
        {
            string strTemp = StringCache[1691];
            return strTemp ?? LoadString(1691, 67015, 13);
        }

        public static string CachedString1692()
        {
            string strTemp = StringCache[1692];
            // 67028 + 2 = 67030.
            return strTemp ?? LoadString(1692, 67028, 2);
        }

        public static string CachedString1693()
        {
            string strTemp = StringCache[1693];
            return strTemp ?? LoadString(1693, 67030, 5);
        }

        public static string CachedString1694()
        {
            string strTemp = StringCache[1694];
            // 67035 + 8 = 67043.
            return strTemp ?? LoadString(1694, 67035, 8);
        }

        public static string CachedString1695()
        {
            string strTemp = StringCache[1695];
            return strTemp ?? LoadString(1695, 67043, 7);
        }

        public static string CachedString1696()
        {
            string strTemp = StringCache[1696];
            // 67050 + 6 = 67056.
            return strTemp ?? LoadString(1696, 67050, 6);
        }

        public static string CachedString1697()
        {
            string strTemp = StringCache[1697];
            return strTemp ?? LoadString(1697, 67056, 7);
        }

        public static string CachedString1698()
        {
            string strTemp = StringCache[1698];
            // 67063 + 7 = 67070.
            return strTemp ?? LoadString(1698, 67063, 7);
        }

        public static string CachedString1699()
        {
            string strTemp = StringCache[1699];
            return strTemp ?? LoadString(1699, 67070, 40);
        }

        public static string CachedString1700()
        {
            string strTemp = StringCache[1700];
            // 67110 + 24 = 67134.
            return strTemp ?? LoadString(1700, 67110, 24);
        }

        public static string CachedString1701()
        {
            string strTemp = StringCache[1701];
            return strTemp ?? LoadString(1701, 67134, 7);
        }

        public static string CachedString1702()
        {
            string strTemp = StringCache[1702];
            return strTemp ?? LoadString(1702, 67141, 3);
        }

        /// <summary>
        /// Entries 1703, 1704 and 1705 each pass length 2, at 67144, 67146 and 67148.
        /// </summary>
        public static string CachedString1703()
        {
            string strTemp = StringCache[1703];
            return strTemp ?? LoadString(1703, 67144, 2);
        }

        public static string CachedString1704()
        {
            string strTemp = StringCache[1704];
            return strTemp ?? LoadString(1704, 67146, 2);
        }

        public static string CachedString1705()
        {
            string strTemp = StringCache[1705];
            return strTemp ?? LoadString(1705, 67148, 2);
        }

        public static string CachedString1706()
        {
            string strTemp = StringCache[1706];
            // 67150 + 11 = 67161.
            return strTemp ?? LoadString(1706, 67150, 11);
        }

        public static string CachedString1707()
        {
            string strTemp = StringCache[1707];
            return strTemp ?? LoadString(1707, 67161, 8);
        }

        public static string CachedString1708()
        {
            string strTemp = StringCache[1708];
            // 67169 + 39 = 67208.
            return strTemp ?? LoadString(1708, 67169, 39);
        }

        public static string CachedString1709()
        {
            string strTemp = StringCache[1709];
            return strTemp ?? LoadString(1709, 67208, 31);
        }

        public static string CachedString1710()
        {
            string strTemp = StringCache[1710];
            // 67239 + 18 = 67257.
            return strTemp ?? LoadString(1710, 67239, 18);
        }

        public static string CachedString1711()
        {
            string strTemp = StringCache[1711];
            return strTemp ?? LoadString(1711, 67257, 38);
        }

        public static string CachedString1712()
        {
            string strTemp = StringCache[1712];
            // 67295 + 11 = 67306.
            return strTemp ?? LoadString(1712, 67295, 11);
        }

        public static string CachedString1713()
        {
            string strTemp = StringCache[1713];
            return strTemp ?? LoadString(1713, 67306, 8);
        }

        public static string CachedString1714()
        {
            string strTemp = StringCache[1714];
            // 67314 + 21 = 67335.
            return strTemp ?? LoadString(1714, 67314, 21);
        }

        public static string CachedString1715()
        {
            string strTemp = StringCache[1715];
            return strTemp ?? LoadString(1715, 67335, 25);
        }

        public static string CachedString1716()
        {
            string strTemp = StringCache[1716];
            // 67360 + 5 = 67365.
            return strTemp ?? LoadString(1716, 67360, 5);
        }

        public static string CachedString1717()
        {
            string strTemp = StringCache[1717];
            return strTemp ?? LoadString(1717, 67365, 2);
        }

        public static string CachedString1718()
        {
            string strTemp = StringCache[1718];
            // 67367 + 10 = 67377.
            return strTemp ?? LoadString(1718, 67367, 10);
        }

        public static string CachedString1719()
        {
            string strTemp = StringCache[1719];
            return strTemp ?? LoadString(1719, 67377, 9);
        }

        public static string CachedString1720()
        {
            string strTemp = StringCache[1720];
            // 67386 + 8 = 67394.
            return strTemp ?? LoadString(1720, 67386, 8);
        }

        public static string CachedString1721()
        {
            string strTemp = StringCache[1721];
            return strTemp ?? LoadString(1721, 67394, 6);
        }

        public static string CachedString1722()
        {
            string strTemp = StringCache[1722];
            // 67400 + 7 = 67407.
            return strTemp ?? LoadString(1722, 67400, 7);
        }

        public static string CachedString1723()
        {
            string strTemp = StringCache[1723];
            return strTemp ?? LoadString(1723, 67407, 4);
        }

        public static string CachedString1724()
        {
            string strTemp = StringCache[1724];
            // 67411 + 3 = 67414.
            return strTemp ?? LoadString(1724, 67411, 3);
        }

        public static string CachedString1725()
        {
            string strTemp = StringCache[1725];
            return strTemp ?? LoadString(1725, 67414, 9);
        }

        public static string CachedString1726()
        {
            string strTemp = StringCache[1726];
            // 67423 + 8 = 67431.
            return strTemp ?? LoadString(1726, 67423, 8);
        }

        public static string CachedString1727()
        {
            string strTemp = StringCache[1727];
            return strTemp ?? LoadString(1727, 67431, 17);
        }

        /// <summary>
        /// Entries 1727 and 1728 share length 17, at 67431 and 67448.
        /// </summary>
        public static string CachedString1728()
        {
            string strTemp = StringCache[1728];
            return strTemp ?? LoadString(1728, 67448, 17);
        }

        public static string CachedString1729()
        {
            string strTemp = StringCache[1729];
            // 67465 + 38 = 67503.
            return strTemp ?? LoadString(1729, 67465, 38);
        }

        public static string CachedString1730()
        {
            string strTemp = StringCache[1730];
            // 67503 + 15 = 67518.
            return strTemp ?? LoadString(1730, 67503, 15);
        }

        /// <summary>
        /// This is the last accessor in the class. Its span covers 67518 up to 67540, so all 336
        /// entries together cover 67540 − 54564 = 12976 units.
        /// </summary>
        public static string CachedString1731()
        {
            string strTemp = StringCache[1731];
            // 67518 + 22 = 67540. A new entry after 1731 would need index 1732 in all three places
            // and an offset of 67540 to keep the spans continuous.
            return strTemp ?? LoadString(1731, 67518, 22);
        }
    }
}
