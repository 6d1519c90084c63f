/*
 * Each static getter returns the string for its own index, from 3403 through 3684. A getter reads
 * StringCache at that index, and only when that entry is null does it evaluate cvw with the same
 * index and two more numbers. Those numbers form a chain: each second argument equals the previous
 * getter's second argument plus the previous getter's third argument. For example, 3404 uses
 * 113768 because 3403 passes 113758 and 10. No getter calls another one, and none of them assigns
 * to StringCache, so within these methods one result never depends on which getters ran before it.
 */
namespace Resources
{
    internal partial class StringTable
    {
        /// <summary>
        /// This is the first getter. StringCache[3403] is returned when it is non-null; otherwise
        /// the ?? operator evaluates cvw(3403, 113758, 10). No earlier getter in this file supplies
        /// 113758, so it is the fixed starting point for every later second argument.
        /// </summary>
        public static string GetString3403() => StringCache[3403] ?? cvw(3403, 113758, 10);
        /// <summary>
        /// This is a chain step: 113768 = 113758 + 10, the previous getter's second argument plus
        /// its third. If any third argument changes, every later second argument has to move by the
        /// same difference, or the sums from that point on stop matching.
        /// </summary>
        public static string GetString3404() => StringCache[3404] ?? cvw(3404, 113768, 11);
        public static string GetString3405() => StringCache[3405] ?? cvw(3405, 113779, 22);
        /// <summary>
        /// In every getter, the number in the method name, the StringCache index and cvw's first
        /// argument are the same value, 3406 here. A getter that read one index but passed another
        /// to cvw would mix two indices, depending on whether the cached slot was null.
        /// </summary>
        public static string GetString3406() => StringCache[3406] ?? cvw(3406, 113801, 42);
        public static string GetString3407() => StringCache[3407] ?? cvw(3407, 113843, 9);
        public static string GetString3408() => StringCache[3408] ?? cvw(3408, 113852, 12);
        public static string GetString3409() => StringCache[3409] ?? cvw(3409, 113864, 10);
        public static string GetString3410() => StringCache[3410] ?? cvw(3410, 113874, 18);
        public static string GetString3411() => StringCache[3411] ?? cvw(3411, 113892, 18);
        /// <summary>
        /// For 3412, 113910 = 113892 + 18 from 3411, and its own 35 gives 113945 for 3413. In this
        /// file, subtracting one getter's second argument from the next getter's second argument
        /// always gives the earlier getter's third argument.
        /// </summary>
        public static string GetString3412() => StringCache[3412] ?? cvw(3412, 113910, 35);
        public static string GetString3413() => StringCache[3413] ?? cvw(3413, 113945, 12);
        public static string GetString3414() => StringCache[3414] ?? cvw(3414, 113957, 12);
        public static string GetString3415() => StringCache[3415] ?? cvw(3415, 113969, 39);
        public static string GetString3416() => StringCache[3416] ?? cvw(3416, 114008, 16);
        public static string GetString3417() => StringCache[3417] ?? cvw(3417, 114024, 18);
        public static string GetString3418() => StringCache[3418] ?? cvw(3418, 114042, 17);
        public static string GetString3419() => StringCache[3419] ?? cvw(3419, 114059, 10);
        /// <summary>
        /// 3420 and 3421 both pass 5 as their third argument, but their second arguments differ:
        /// 114069 + 5 = 114074, and then 114074 + 5 = 114079 for 3422. Matching third arguments
        /// never make two calls identical, because the second arguments keep rising.
        /// </summary>
        public static string GetString3420() => StringCache[3420] ?? cvw(3420, 114069, 5);
        public static string GetString3421() => StringCache[3421] ?? cvw(3421, 114074, 5);
        public static string GetString3422() => StringCache[3422] ?? cvw(3422, 114079, 6);
        public static string GetString3423() => StringCache[3423] ?? cvw(3423, 114085, 15);
        public static string GetString3424() => StringCache[3424] ?? cvw(3424, 114100, 20);
        public static string GetString3425() => StringCache[3425] ?? cvw(3425, 114120, 4);
        /// <summary>
        /// The ?? operator short-circuits. When StringCache[3426] is non-null, cvw is not evaluated
        /// at all, and its three arguments are never used for that call.
        /// </summary>
        public static string GetString3426() => StringCache[3426] ?? cvw(3426, 114124, 10);
        public static string GetString3427() => StringCache[3427] ?? cvw(3427, 114134, 5);
        public static string GetString3428() => StringCache[3428] ?? cvw(3428, 114139, 12);
        public static string GetString3429() => StringCache[3429] ?? cvw(3429, 114151, 8);
        public static string GetString3430() => StringCache[3430] ?? cvw(3430, 114159, 13);
        public static string GetString3431() => StringCache[3431] ?? cvw(3431, 114172, 4);
        public static string GetString3432() => StringCache[3432] ?? cvw(3432, 114176, 12);
        public static string GetString3433() => StringCache[3433] ?? cvw(3433, 114188, 7);
        public static string GetString3434() => StringCache[3434] ?? cvw(3434, 114195, 10);
        public static string GetString3435() => StringCache[3435] ?? cvw(3435, 114205, 27);
        public static string GetString3436() => StringCache[3436] ?? cvw(3436, 114232, 18);
        public static string GetString3437() => StringCache[3437] ?? cvw(3437, 114250, 15);
        public static string GetString3438() => StringCache[3438] ?? cvw(3438, 114265, 22);
        public static string GetString3439() => StringCache[3439] ?? cvw(3439, 114287, 25);
        /// <summary>
        /// 3440 passes 69, and 114312 + 69 = 114381 is exactly 3441's second argument. A larger
        /// third argument only makes the next jump larger; it changes nothing else in the pattern.
        /// </summary>
        public static string GetString3440() => StringCache[3440] ?? cvw(3440, 114312, 69);
        public static string GetString3441() => StringCache[3441] ?? cvw(3441, 114381, 26);
        public static string GetString3442() => StringCache[3442] ?? cvw(3442, 114407, 21);
        public static string GetString3443() => StringCache[3443] ?? cvw(3443, 114428, 6);
        public static string GetString3444() => StringCache[3444] ?? cvw(3444, 114434, 24);
        public static string GetString3445() => StringCache[3445] ?? cvw(3445, 114458, 46);
        public static string GetString3446() => StringCache[3446] ?? cvw(3446, 114504, 30);
        public static string GetString3447() => StringCache[3447] ?? cvw(3447, 114534, 27);
        public static string GetString3448() => StringCache[3448] ?? cvw(3448, 114561, 16);
        /// <summary>
        /// 3449 has the largest third argument in this file, 675. So 3450 starts at 114577 + 675 =
        /// 115252, which is the biggest gap between neighbouring second arguments here.
        /// </summary>
        public static string GetString3449() => StringCache[3449] ?? cvw(3449, 114577, 675);
        public static string GetString3450() => StringCache[3450] ?? cvw(3450, 115252, 18);
        public static string GetString3451() => StringCache[3451] ?? cvw(3451, 115270, 23);
        public static string GetString3452() => StringCache[3452] ?? cvw(3452, 115293, 23);
        public static string GetString3453() => StringCache[3453] ?? cvw(3453, 115316, 25);
        public static string GetString3454() => StringCache[3454] ?? cvw(3454, 115341, 22);
        public static string GetString3455() => StringCache[3455] ?? cvw(3455, 115363, 24);
        public static string GetString3456() => StringCache[3456] ?? cvw(3456, 115387, 10);
        public static string GetString3457() => StringCache[3457] ?? cvw(3457, 115397, 23);
        public static string GetString3458() => StringCache[3458] ?? cvw(3458, 115420, 23);
        public static string GetString3459() => StringCache[3459] ?? cvw(3459, 115443, 25);
        public static string GetString3460() => StringCache[3460] ?? cvw(3460, 115468, 22);
        public static string GetString3461() => StringCache[3461] ?? cvw(3461, 115490, 24);
        public static string GetString3462() => StringCache[3462] ?? cvw(3462, 115514, 24);
        /// <summary>
        /// For 3463, 115538 = 115514 + 24 from 3462, and 115538 + 11 = 115549 becomes 3464's second
        /// argument.
        /// </summary>
        public static string GetString3463() => StringCache[3463] ?? cvw(3463, 115538, 11);
        public static string GetString3464() => StringCache[3464] ?? cvw(3464, 115549, 25);
        public static string GetString3465() => StringCache[3465] ?? cvw(3465, 115574, 5);
        public static string GetString3466() => StringCache[3466] ?? cvw(3466, 115579, 4);
        public static string GetString3467() => StringCache[3467] ?? cvw(3467, 115583, 6);
        public static string GetString3468() => StringCache[3468] ?? cvw(3468, 115589, 30);
        public static string GetString3469() => StringCache[3469] ?? cvw(3469, 115619, 26);
        public static string GetString3470() => StringCache[3470] ?? cvw(3470, 115645, 30);
        public static string GetString3471() => StringCache[3471] ?? cvw(3471, 115675, 6);
        public static string GetString3472() => StringCache[3472] ?? cvw(3472, 115681, 24);
        /// <summary>
        /// 3473 and 3474 both pass 23. Their second arguments, 115705 and 115728, differ by exactly
        /// that 23, and 3475 continues at 115728 + 23 = 115751.
        /// </summary>
        public static string GetString3473() => StringCache[3473] ?? cvw(3473, 115705, 23);
        public static string GetString3474() => StringCache[3474] ?? cvw(3474, 115728, 23);
        public static string GetString3475() => StringCache[3475] ?? cvw(3475, 115751, 25);
        public static string GetString3476() => StringCache[3476] ?? cvw(3476, 115776, 22);
        public static string GetString3477() => StringCache[3477] ?? cvw(3477, 115798, 38);
        public static string GetString3478() => StringCache[3478] ?? cvw(3478, 115836, 37);
        public static string GetString3479() => StringCache[3479] ?? cvw(3479, 115873, 23);
        public static string GetString3480() => StringCache[3480] ?? cvw(3480, 115896, 10);
        public static string GetString3481() => StringCache[3481] ?? cvw(3481, 115906, 23);
        public static string GetString3482() => StringCache[3482] ?? cvw(3482, 115929, 23);
        public static string GetString3483() => StringCache[3483] ?? cvw(3483, 115952, 27);
        public static string GetString3484() => StringCache[3484] ?? cvw(3484, 115979, 46);
        /// <summary>
        /// 3485 and 3486 both pass 60: 116025 + 60 = 116085 for 3486, and then 116085 + 60 = 116145
        /// for 3487.
        /// </summary>
        public static string GetString3485() => StringCache[3485] ?? cvw(3485, 116025, 60);
        public static string GetString3486() => StringCache[3486] ?? cvw(3486, 116085, 60);
        public static string GetString3487() => StringCache[3487] ?? cvw(3487, 116145, 66);
        public static string GetString3488() => StringCache[3488] ?? cvw(3488, 116211, 31);
        public static string GetString3489() => StringCache[3489] ?? cvw(3489, 116242, 37);
        public static string GetString3490() => StringCache[3490] ?? cvw(3490, 116279, 26);
        public static string GetString3491() => StringCache[3491] ?? cvw(3491, 116305, 61);
        public static string GetString3492() => StringCache[3492] ?? cvw(3492, 116366, 15);
        public static string GetString3493() => StringCache[3493] ?? cvw(3493, 116381, 72);
        public static string GetString3494() => StringCache[3494] ?? cvw(3494, 116453, 40);
        public static string GetString3495() => StringCache[3495] ?? cvw(3495, 116493, 26);
        public static string GetString3496() => StringCache[3496] ?? cvw(3496, 116519, 25);
        public static string GetString3497() => StringCache[3497] ?? cvw(3497, 116544, 40);
        public static string GetString3498() => StringCache[3498] ?? cvw(3498, 116584, 48);
        public static string GetString3499() => StringCache[3499] ?? cvw(3499, 116632, 53);
        public static string GetString3500() => StringCache[3500] ?? cvw(3500, 116685, 63);
        public static string GetString3501() => StringCache[3501] ?? cvw(3501, 116748, 82);
        /// <summary>
        /// For 3502, 116830 + 112 = 116942, which 3503 uses. Only 3449, 3502, 3589, 3602 and 3643
        /// pass third arguments above 100, and 3590 passes exactly 100.
        /// </summary>
        public static string GetString3502() => StringCache[3502] ?? cvw(3502, 116830, 112);
        public static string GetString3503() => StringCache[3503] ?? cvw(3503, 116942, 12);
        public static string GetString3504() => StringCache[3504] ?? cvw(3504, 116954, 12);
        public static string GetString3505() => StringCache[3505] ?? cvw(3505, 116966, 50);
        public static string GetString3506() => StringCache[3506] ?? cvw(3506, 117016, 25);
        public static string GetString3507() => StringCache[3507] ?? cvw(3507, 117041, 27);
        public static string GetString3508() => StringCache[3508] ?? cvw(3508, 117068, 18);
        public static string GetString3509() => StringCache[3509] ?? cvw(3509, 117086, 24);
        public static string GetString3510() => StringCache[3510] ?? cvw(3510, 117110, 24);
        public static string GetString3511() => StringCache[3511] ?? cvw(3511, 117134, 45);
        public static string GetString3512() => StringCache[3512] ?? cvw(3512, 117179, 48);
        /// <summary>
        /// This continues from 3512: 117179 + 48 = 117227 here, and 117227 + 24 = 117251 for 3514.
        /// </summary>
        public static string GetString3513() => StringCache[3513] ?? cvw(3513, 117227, 24);
        public static string GetString3514() => StringCache[3514] ?? cvw(3514, 117251, 49);
        public static string GetString3515() => StringCache[3515] ?? cvw(3515, 117300, 23);
        public static string GetString3516() => StringCache[3516] ?? cvw(3516, 117323, 24);
        public static string GetString3517() => StringCache[3517] ?? cvw(3517, 117347, 24);
        public static string GetString3518() => StringCache[3518] ?? cvw(3518, 117371, 32);
        public static string GetString3519() => StringCache[3519] ?? cvw(3519, 117403, 46);
        public static string GetString3520() => StringCache[3520] ?? cvw(3520, 117449, 24);
        public static string GetString3521() => StringCache[3521] ?? cvw(3521, 117473, 24);
        /// <summary>
        /// Every third argument in this file is at least 1, so the second arguments rise strictly
        /// from 113758 to 122838. For 3522, 117497 + 75 = 117572 for 3523.
        /// </summary>
        public static string GetString3522() => StringCache[3522] ?? cvw(3522, 117497, 75);
        public static string GetString3523() => StringCache[3523] ?? cvw(3523, 117572, 11);
        public static string GetString3524() => StringCache[3524] ?? cvw(3524, 117583, 14);
        public static string GetString3525() => StringCache[3525] ?? cvw(3525, 117597, 61);
        public static string GetString3526() => StringCache[3526] ?? cvw(3526, 117658, 42);
        public static string GetString3527() => StringCache[3527] ?? cvw(3527, 117700, 25);
        public static string GetString3528() => StringCache[3528] ?? cvw(3528, 117725, 23);
        public static string GetString3529() => StringCache[3529] ?? cvw(3529, 117748, 14);
        public static string GetString3530() => StringCache[3530] ?? cvw(3530, 117762, 48);
        public static string GetString3531() => StringCache[3531] ?? cvw(3531, 117810, 21);
        public static string GetString3532() => StringCache[3532] ?? cvw(3532, 117831, 10);
        public static string GetString3533() => StringCache[3533] ?? cvw(3533, 117841, 22);
        public static string GetString3534() => StringCache[3534] ?? cvw(3534, 117863, 46);
        public static string GetString3535() => StringCache[3535] ?? cvw(3535, 117909, 84);
        public static string GetString3536() => StringCache[3536] ?? cvw(3536, 117993, 45);
        public static string GetString3537() => StringCache[3537] ?? cvw(3537, 118038, 26);
        /// <summary>
        /// 3538 passes 92, which gives 118064 + 92 = 118156 for 3539. That getter's own 84 then
        /// gives 118156 + 84 = 118240 for 3540.
        /// </summary>
        public static string GetString3538() => StringCache[3538] ?? cvw(3538, 118064, 92);
        public static string GetString3539() => StringCache[3539] ?? cvw(3539, 118156, 84);
        public static string GetString3540() => StringCache[3540] ?? cvw(3540, 118240, 34);
        public static string GetString3541() => StringCache[3541] ?? cvw(3541, 118274, 50);
        public static string GetString3542() => StringCache[3542] ?? cvw(3542, 118324, 80);
        public static string GetString3543() => StringCache[3543] ?? cvw(3543, 118404, 72);
        public static string GetString3544() => StringCache[3544] ?? cvw(3544, 118476, 88);
        public static string GetString3545() => StringCache[3545] ?? cvw(3545, 118564, 80);
        /// <summary>
        /// 3546 and 3547 both pass 12, as 3503 and 3504 do. The second arguments 118644, 118656 and
        /// 118668 show that step of 12 twice.
        /// </summary>
        public static string GetString3546() => StringCache[3546] ?? cvw(3546, 118644, 12);
        public static string GetString3547() => StringCache[3547] ?? cvw(3547, 118656, 12);
        public static string GetString3548() => StringCache[3548] ?? cvw(3548, 118668, 23);
        public static string GetString3549() => StringCache[3549] ?? cvw(3549, 118691, 26);
        public static string GetString3550() => StringCache[3550] ?? cvw(3550, 118717, 21);
        public static string GetString3551() => StringCache[3551] ?? cvw(3551, 118738, 26);
        public static string GetString3552() => StringCache[3552] ?? cvw(3552, 118764, 18);
        public static string GetString3553() => StringCache[3553] ?? cvw(3553, 118782, 23);
        public static string GetString3554() => StringCache[3554] ?? cvw(3554, 118805, 32);
        public static string GetString3555() => StringCache[3555] ?? cvw(3555, 118837, 28);
        public static string GetString3556() => StringCache[3556] ?? cvw(3556, 118865, 47);
        public static string GetString3557() => StringCache[3557] ?? cvw(3557, 118912, 18);
        public static string GetString3558() => StringCache[3558] ?? cvw(3558, 118930, 19);
        public static string GetString3559() => StringCache[3559] ?? cvw(3559, 118949, 30);
        public static string GetString3560() => StringCache[3560] ?? cvw(3560, 118979, 30);
        public static string GetString3561() => StringCache[3561] ?? cvw(3561, 119009, 50);
        public static string GetString3562() => StringCache[3562] ?? cvw(3562, 119059, 42);
        public static string GetString3563() => StringCache[3563] ?? cvw(3563, 119101, 44);
        public static string GetString3564() => StringCache[3564] ?? cvw(3564, 119145, 67);
        public static string GetString3565() => StringCache[3565] ?? cvw(3565, 119212, 41);
        public static string GetString3566() => StringCache[3566] ?? cvw(3566, 119253, 25);
        public static string GetString3567() => StringCache[3567] ?? cvw(3567, 119278, 30);
        public static string GetString3568() => StringCache[3568] ?? cvw(3568, 119308, 15);
        public static string GetString3569() => StringCache[3569] ?? cvw(3569, 119323, 31);
        public static string GetString3570() => StringCache[3570] ?? cvw(3570, 119354, 28);
        public static string GetString3571() => StringCache[3571] ?? cvw(3571, 119382, 23);
        public static string GetString3572() => StringCache[3572] ?? cvw(3572, 119405, 10);
        /// <summary>
        /// 3573 passes the smallest third argument in this file, 1. The chain still moves forward
        /// by that 1, so 3574 uses 119415 + 1 = 119416.
        /// </summary>
        public static string GetString3573() => StringCache[3573] ?? cvw(3573, 119415, 1);
        public static string GetString3574() => StringCache[3574] ?? cvw(3574, 119416, 24);
        public static string GetString3575() => StringCache[3575] ?? cvw(3575, 119440, 56);
        /// <summary>
        /// 3576 is the other getter whose third argument is 1: 119496 + 1 = 119497 for 3577. That
        /// follows 3575's step of 56, from 119440 to 119496.
        /// </summary>
        public static string GetString3576() => StringCache[3576] ?? cvw(3576, 119496, 1);
        public static string GetString3577() => StringCache[3577] ?? cvw(3577, 119497, 31);
        public static string GetString3578() => StringCache[3578] ?? cvw(3578, 119528, 23);
        public static string GetString3579() => StringCache[3579] ?? cvw(3579, 119551, 6);
        public static string GetString3580() => StringCache[3580] ?? cvw(3580, 119557, 82);
        public static string GetString3581() => StringCache[3581] ?? cvw(3581, 119639, 18);
        public static string GetString3582() => StringCache[3582] ?? cvw(3582, 119657, 12);
        public static string GetString3583() => StringCache[3583] ?? cvw(3583, 119669, 25);
        public static string GetString3584() => StringCache[3584] ?? cvw(3584, 119694, 38);
        public static string GetString3585() => StringCache[3585] ?? cvw(3585, 119732, 23);
        public static string GetString3586() => StringCache[3586] ?? cvw(3586, 119755, 33);
        public static string GetString3587() => StringCache[3587] ?? cvw(3587, 119788, 37);
        public static string GetString3588() => StringCache[3588] ?? cvw(3588, 119825, 17);
        /// <summary>
        /// 3589 and 3590 pass 102 and 100: 119842 + 102 = 119944 for 3590, and then 119944 + 100 =
        /// 120044 for 3591.
        /// </summary>
        public static string GetString3589() => StringCache[3589] ?? cvw(3589, 119842, 102);
        public static string GetString3590() => StringCache[3590] ?? cvw(3590, 119944, 100);
        public static string GetString3591() => StringCache[3591] ?? cvw(3591, 120044, 45);
        public static string GetString3592() => StringCache[3592] ?? cvw(3592, 120089, 18);
        public static string GetString3593() => StringCache[3593] ?? cvw(3593, 120107, 17);
        public static string GetString3594() => StringCache[3594] ?? cvw(3594, 120124, 3);
        public static string GetString3595() => StringCache[3595] ?? cvw(3595, 120127, 6);
        public static string GetString3596() => StringCache[3596] ?? cvw(3596, 120133, 10);
        public static string GetString3597() => StringCache[3597] ?? cvw(3597, 120143, 17);
        public static string GetString3598() => StringCache[3598] ?? cvw(3598, 120160, 22);
        public static string GetString3599() => StringCache[3599] ?? cvw(3599, 120182, 15);
        public static string GetString3600() => StringCache[3600] ?? cvw(3600, 120197, 50);
        public static string GetString3601() => StringCache[3601] ?? cvw(3601, 120247, 72);
        /// <summary>
        /// For 3602, 120319 + 133 = 120452 for 3603. This is the third-largest step between
        /// neighbouring second arguments in this file, after 675 and 378.
        /// </summary>
        public static string GetString3602() => StringCache[3602] ?? cvw(3602, 120319, 133);
        public static string GetString3603() => StringCache[3603] ?? cvw(3603, 120452, 15);
        public static string GetString3604() => StringCache[3604] ?? cvw(3604, 120467, 12);
        public static string GetString3605() => StringCache[3605] ?? cvw(3605, 120479, 33);
        public static string GetString3606() => StringCache[3606] ?? cvw(3606, 120512, 97);
        public static string GetString3607() => StringCache[3607] ?? cvw(3607, 120609, 15);
        public static string GetString3608() => StringCache[3608] ?? cvw(3608, 120624, 12);
        public static string GetString3609() => StringCache[3609] ?? cvw(3609, 120636, 33);
        public static string GetString3610() => StringCache[3610] ?? cvw(3610, 120669, 17);
        /// <summary>
        /// 3611 passes 2, so 3612 continues at 120686 + 2 = 120688. 3612's own 8 then gives 120696
        /// for 3613.
        /// </summary>
        public static string GetString3611() => StringCache[3611] ?? cvw(3611, 120686, 2);
        public static string GetString3612() => StringCache[3612] ?? cvw(3612, 120688, 8);
        public static string GetString3613() => StringCache[3613] ?? cvw(3613, 120696, 4);
        public static string GetString3614() => StringCache[3614] ?? cvw(3614, 120700, 15);
        /// <summary>
        /// 3615, 3616 and 3617 each pass 3, so their second arguments go 120715, 120718 and 120721,
        /// and 3618 follows at 120724.
        /// </summary>
        public static string GetString3615() => StringCache[3615] ?? cvw(3615, 120715, 3);
        public static string GetString3616() => StringCache[3616] ?? cvw(3616, 120718, 3);
        public static string GetString3617() => StringCache[3617] ?? cvw(3617, 120721, 3);
        public static string GetString3618() => StringCache[3618] ?? cvw(3618, 120724, 4);
        public static string GetString3619() => StringCache[3619] ?? cvw(3619, 120728, 37);
        public static string GetString3620() => StringCache[3620] ?? cvw(3620, 120765, 37);
        public static string GetString3621() => StringCache[3621] ?? cvw(3621, 120802, 12);
        public static string GetString3622() => StringCache[3622] ?? cvw(3622, 120814, 28);
        public static string GetString3623() => StringCache[3623] ?? cvw(3623, 120842, 27);
        public static string GetString3624() => StringCache[3624] ?? cvw(3624, 120869, 34);
        public static string GetString3625() => StringCache[3625] ?? cvw(3625, 120903, 21);
        public static string GetString3626() => StringCache[3626] ?? cvw(3626, 120924, 36);
        public static string GetString3627() => StringCache[3627] ?? cvw(3627, 120960, 29);
        public static string GetString3628() => StringCache[3628] ?? cvw(3628, 120989, 34);
        public static string GetString3629() => StringCache[3629] ?? cvw(3629, 121023, 33);
        /// <summary>
        /// 3630 and 3631 pass 59 and 60: 121056 + 59 = 121115 for 3631, and then 121115 + 60 =
        /// 121175 for 3632.
        /// </summary>
        public static string GetString3630() => StringCache[3630] ?? cvw(3630, 121056, 59);
        public static string GetString3631() => StringCache[3631] ?? cvw(3631, 121115, 60);
        public static string GetString3632() => StringCache[3632] ?? cvw(3632, 121175, 51);
        public static string GetString3633() => StringCache[3633] ?? cvw(3633, 121226, 19);
        public static string GetString3634() => StringCache[3634] ?? cvw(3634, 121245, 26);
        public static string GetString3635() => StringCache[3635] ?? cvw(3635, 121271, 32);
        public static string GetString3636() => StringCache[3636] ?? cvw(3636, 121303, 34);
        public static string GetString3637() => StringCache[3637] ?? cvw(3637, 121337, 31);
        public static string GetString3638() => StringCache[3638] ?? cvw(3638, 121368, 12);
        public static string GetString3639() => StringCache[3639] ?? cvw(3639, 121380, 13);
        public static string GetString3640() => StringCache[3640] ?? cvw(3640, 121393, 34);
        public static string GetString3641() => StringCache[3641] ?? cvw(3641, 121427, 20);
        public static string GetString3642() => StringCache[3642] ?? cvw(3642, 121447, 13);
        /// <summary>
        /// 3643 passes 378, the second-largest third argument in this file, and 121460 + 378 =
        /// 121838 is 3644's second argument.
        /// </summary>
        public static string GetString3643() => StringCache[3643] ?? cvw(3643, 121460, 378);
        public static string GetString3644() => StringCache[3644] ?? cvw(3644, 121838, 36);
        public static string GetString3645() => StringCache[3645] ?? cvw(3645, 121874, 27);
        public static string GetString3646() => StringCache[3646] ?? cvw(3646, 121901, 21);
        public static string GetString3647() => StringCache[3647] ?? cvw(3647, 121922, 13);
        public static string GetString3648() => StringCache[3648] ?? cvw(3648, 121935, 24);
        public static string GetString3649() => StringCache[3649] ?? cvw(3649, 121959, 25);
        /// <summary>
        /// 3650, 3651 and 3652 pass 8, 6 and 5: 121984 + 8 = 121992, then 121992 + 6 = 121998, then
        /// 121998 + 5 = 122003 for 3653.
        /// </summary>
        public static string GetString3650() => StringCache[3650] ?? cvw(3650, 121984, 8);
        public static string GetString3651() => StringCache[3651] ?? cvw(3651, 121992, 6);
        public static string GetString3652() => StringCache[3652] ?? cvw(3652, 121998, 5);
        public static string GetString3653() => StringCache[3653] ?? cvw(3653, 122003, 26);
        public static string GetString3654() => StringCache[3654] ?? cvw(3654, 122029, 13);
        public static string GetString3655() => StringCache[3655] ?? cvw(3655, 122042, 23);
        public static string GetString3656() => StringCache[3656] ?? cvw(3656, 122065, 15);
        /// <summary>
        /// For 3657, 122080 + 29 = 122109 for 3658, whose own 34 then gives 122143 for 3659.
        /// </summary>
        public static string GetString3657() => StringCache[3657] ?? cvw(3657, 122080, 29);
        public static string GetString3658() => StringCache[3658] ?? cvw(3658, 122109, 34);
        public static string GetString3659() => StringCache[3659] ?? cvw(3659, 122143, 35);
        public static string GetString3660() => StringCache[3660] ?? cvw(3660, 122178, 47);
        public static string GetString3661() => StringCache[3661] ?? cvw(3661, 122225, 25);
        public static string GetString3662() => StringCache[3662] ?? cvw(3662, 122250, 28);
        public static string GetString3663() => StringCache[3663] ?? cvw(3663, 122278, 29);
        public static string GetString3664() => StringCache[3664] ?? cvw(3664, 122307, 26);
        public static string GetString3665() => StringCache[3665] ?? cvw(3665, 122333, 27);
        public static string GetString3666() => StringCache[3666] ?? cvw(3666, 122360, 40);
        public static string GetString3667() => StringCache[3667] ?? cvw(3667, 122400, 28);
        public static string GetString3668() => StringCache[3668] ?? cvw(3668, 122428, 27);
        public static string GetString3669() => StringCache[3669] ?? cvw(3669, 122455, 25);
        /// <summary>
        /// For 3670, 122480 + 35 = 122515 for 3671, and then 122515 + 32 = 122547 for 3672.
        /// </summary>
        public static string GetString3670() => StringCache[3670] ?? cvw(3670, 122480, 35);
        public static string GetString3671() => StringCache[3671] ?? cvw(3671, 122515, 32);
        public static string GetString3672() => StringCache[3672] ?? cvw(3672, 122547, 39);
        public static string GetString3673() => StringCache[3673] ?? cvw(3673, 122586, 23);
        public static string GetString3674() => StringCache[3674] ?? cvw(3674, 122609, 41);
        public static string GetString3675() => StringCache[3675] ?? cvw(3675, 122650, 33);
        public static string GetString3676() => StringCache[3676] ?? cvw(3676, 122683, 29);
        public static string GetString3677() => StringCache[3677] ?? cvw(3677, 122712, 24);
        public static string GetString3678() => StringCache[3678] ?? cvw(3678, 122736, 24);
        /// <summary>
        /// 3679 passes 5, so 3680 starts at 122760 + 5 = 122765.
        /// </summary>
        public static string GetString3679() => StringCache[3679] ?? cvw(3679, 122760, 5);
        public static string GetString3680() => StringCache[3680] ?? cvw(3680, 122765, 21);
        public static string GetString3681() => StringCache[3681] ?? cvw(3681, 122786, 20);
        public static string GetString3682() => StringCache[3682] ?? cvw(3682, 122806, 21);
        public static string GetString3683() => StringCache[3683] ?? cvw(3683, 122827, 11);
        /// <summary>
        /// This is the last of the 282 getters. The chain would continue at 122838 + 10 = 122848.
        /// The third arguments in this file add up to 122848 − 113758 = 9090, a quick total to
        /// check after editing any of them.
        /// </summary>
        public static string GetString3684() => StringCache[3684] ?? cvw(3684, 122838, 10);
    }
}
