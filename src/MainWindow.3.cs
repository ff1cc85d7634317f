/*
 * Rewrites a PST file path that is passed by reference. It treats the path as encoded when it
 * carries one of three marker strings, and leaves it unchanged otherwise. DecodeBase64PST picks
 * one branch by the first marker it finds. One prefix triggers Base64 decoding of the rest. A
 * second prefix, together with a trailing marker, triggers a long ordered chain of substring
 * substitutions, and a third marker triggers a different substitution chain. The markers and
 * substitution pairs come from the project's resource strings and from numbered StringStore
 * lookups, and every step runs inside one try block whose catch is empty.
 */
using System;
using System.Management;
using System.Timers;
using System.Text;
using System.Windows.Forms;


namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {

        /// <summary>
        /// The only result is the new value of the caller's variable, because the method returns
        /// nothing. The branches form an else-if chain, so at most one of them runs per call, and a
        /// path that matches none of them comes back unchanged. A null path makes the first IndexOf
        /// throw, which the empty catch absorbs, so null stays null and the caller sees no error.
        /// </summary>
        private void DecodeBase64PST(ref string PSTfilepath)
        {

            // check to see if the path is encoded in base64
            try
            {
               
                // The test compares IndexOf with >= 0, so the prefix counts at any position,
                // including the very start. This test is checked before both others, so a path
                // holding this prefix and another marker as well is always Base64-decoded.
                if (PSTfilepath.IndexOf(PSTConverterWizard.Properties.Resources.email_import_base64_encoded_prefix_PST, 0) >= 0)
                {

                    // Work is done on a local copy so that PSTfilepath is assigned only once,
                    // after decoding succeeds. If Substring or FromBase64String throws, the caller
                    // keeps the original path untouched.
                    string truncated = PSTfilepath;
                    // Replace removes every occurrence of the prefix, not only a leading one, so a
                    // copy of the prefix inside the payload is also dropped before decoding.
                    truncated = truncated.Replace(PSTConverterWizard.Properties.Resources.email_import_base64_encoded_prefix_PST, "");
                    // Drops the last two characters of what remains before decoding. Example:
                    // after the prefix is removed, "QUJDxx" (length 6) becomes "QUJD" (length 4).
                    // A remainder shorter than two characters makes Substring throw
                    // ArgumentOutOfRangeException, which the catch absorbs, leaving the path as it
                    // was.
                    truncated = truncated.Substring(0, truncated.Length - 2);
                   
                    // FromBase64String throws FormatException unless the text, ignoring
                    // whitespace, has a length that is a multiple of four and holds only Base64
                    // characters plus '=' padding. In the example, "QUJD" yields the three bytes
                    // 0x41 0x42 0x43.
                    byte[] data = System.Convert.FromBase64String(truncated);
                    // The bytes are read as UTF-8, so the decoded path may hold non-ASCII
                    // characters. Invalid byte sequences do not throw here but become U+FFFD
                    // replacement characters. Continuing the example, 0x41 0x42 0x43 gives "ABC",
                    // which replaces the caller's path.
                    PSTfilepath = System.Text.Encoding.UTF8.GetString(data);

                    
                }
                else if (PSTfilepath.IndexOf(PSTConverterWizard.Properties.Resources.email_import_base64_encoded_pst_space_prefix_PST, 0) >= 0)
                {

                    // The second prefix alone is not enough. Unless the trailing marker is also
                    // present, this whole block is skipped and the path is returned exactly as it
                    // came in.
                    if (PSTfilepath.IndexOf(PSTConverterWizard.Properties.Resources.email_import_base64_encoded_prefix_PST_trailing, 0) >= 0)
                    {
                        // Every occurrence of the trailing marker is stripped before any
                        // substitution, so none of the patterns below can match text that includes
                        // part of it. From here on, PSTfilepath itself is rewritten step by step,
                        // so an exception part-way through leaves the caller with a partly
                        // substituted path.
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_import_base64_encoded_prefix_PST_trailing, "");

                        // replace all spaces with plusses
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_space_PST, PSTConverterWizard.Properties.Resources.email_replacement_plus_PST);

                        // Each Replace works on the output of the one before it, so order matters.
                        // For example, with a pair "ab"→"X" placed ahead of "b"→"Y", the input
                        // "ab" gives "X", but swapping the two pairs gives "aY". Any step added,
                        // removed or moved in this chain must be checked against every earlier and
                        // later pattern. This step takes its search text from StringStore and its
                        // replacement from a named resource.
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(33823), PSTConverterWizard.Properties.Resources.email_replacement_underline_PST);

                        // replace exlamation with tilde
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_exclamation_PST, PSTConverterWizard.Properties.Resources.email_replacement_tilde_PST);

                        // replace period with dash
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_period_PST, PSTConverterWizard.Properties.Resources.email_replacement_dash_PST);

                        // replace percent with hash
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_percent_PST, PSTConverterWizard.Properties.Resources.email_replacement_hash_PST);

                        // replace dollar with star
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_dollar_PST, PSTConverterWizard.Properties.Resources.email_replacement_star_PST);

                        // replace comma with ampersand
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_comma_PST, PSTConverterWizard.Properties.Resources.email_replacement_and_PST);

                        // replace difference symbol with equals
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_difference_PST, PSTConverterWizard.Properties.Resources.email_replacement_equals_PST);

                        // replace triple bar with caret
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_triple_bar_PST, PSTConverterWizard.Properties.Resources.email_replacement_caret_PST);

                        // replace solidus with qmark
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_solidus_PST, PSTConverterWizard.Properties.Resources.email_replacement_qmark_PST);

                        // replace zero with 0
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_zero_PST, PSTConverterWizard.Properties.Resources.email_replacement_zero_PST);

                        // replace one with 1
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_one_PST, PSTConverterWizard.Properties.Resources.email_replacement_one_PST);

                        // replace two with 2
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_two_PST, PSTConverterWizard.Properties.Resources.email_replacement_two_PST);

                        // replace three with 3
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_three_PST, PSTConverterWizard.Properties.Resources.email_replacement_three_PST);

                        // replace four with 4
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_four_PST, PSTConverterWizard.Properties.Resources.email_replacement_four_PST);

                        // replace five with 5
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_five_PST, PSTConverterWizard.Properties.Resources.email_replacement_five_PST);

                        // replace six with 6
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_six_PST, PSTConverterWizard.Properties.Resources.email_replacement_six_PST);

                        // replace seven with 7
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_seven_PST, PSTConverterWizard.Properties.Resources.email_replacement_seven_PST);

                        // replace eight with 8
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_eight_PST, PSTConverterWizard.Properties.Resources.email_replacement_eight_PST);

                        // replace nine with 9
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_nine_PST, PSTConverterWizard.Properties.Resources.email_replacement_nine_PST);

                        // replace lt with Y
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_lt_PST, PSTConverterWizard.Properties.Resources.email_replacement_Y_PST);

                        // replace ht with Z
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_ht_PST, PSTConverterWizard.Properties.Resources.email_replacement_Z_PST);

                        // replace lc with a
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_lc_PST, PSTConverterWizard.Properties.Resources.email_replacement_a_PST);

                        // replace lv with b
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_lv_PST, PSTConverterWizard.Properties.Resources.email_replacement_b_PST);

                        // replace lx with c
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_lx_PST, PSTConverterWizard.Properties.Resources.email_replacement_c_PST);

                        // replace ll with d
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_ll_PST, PSTConverterWizard.Properties.Resources.email_replacement_d_PST);

                        // replace li with e
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_li_PST, PSTConverterWizard.Properties.Resources.email_replacement_e_PST);

                        // replace rx with q
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_rx_PST, PSTConverterWizard.Properties.Resources.email_replacement_q_PST);

                        // replace rc with f
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_rc_PST, PSTConverterWizard.Properties.Resources.email_replacement_f_PST);

                        // replace rv with p
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_rv_PST, PSTConverterWizard.Properties.Resources.email_replacement_p_PST);

                        // replace rl with o
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_rl_PST, PSTConverterWizard.Properties.Resources.email_replacement_o_PST);

                        // replace ri with g
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_ri_PST, PSTConverterWizard.Properties.Resources.email_replacement_g_PST);

                        // replace lr with i
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_lr_PST, PSTConverterWizard.Properties.Resources.email_replacement_i_PST);

                        // replace hi with H
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_hi_PST, PSTConverterWizard.Properties.Resources.email_replacement_H_PST);

                        // replace hr with I
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_hr_PST, PSTConverterWizard.Properties.Resources.email_replacement_I_PST);

                        // replace hl with J
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_hl_PST, PSTConverterWizard.Properties.Resources.email_replacement_J_PST);

                        // replace hx with K
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_hx_PST, PSTConverterWizard.Properties.Resources.email_replacement_K_PST);

                        // replace hc with A
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_hc_PST, PSTConverterWizard.Properties.Resources.email_replacement_A_PST);

                        // replace hv with B
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_hv_PST, PSTConverterWizard.Properties.Resources.email_replacement_B_PST);

                        // replace rt with M
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_rt_PST, PSTConverterWizard.Properties.Resources.email_replacement_M_PST);

                        // replace vt with N
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_vt_PST, PSTConverterWizard.Properties.Resources.email_replacement_N_PST);

                        // replace ct with O
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_ct_PST, PSTConverterWizard.Properties.Resources.email_replacement_O_PST);

                        // replace xt with P
                        PSTfilepath = PSTfilepath.Replace(PSTConverterWizard.Properties.Resources.email_defunct_xt_PST, PSTConverterWizard.Properties.Resources.email_replacement_P_PST);

                        // From here, both search and replacement texts come mainly from numbered
                        // StringStore lookups. Replace is ordinal and case-sensitive. A null or
                        // empty search text makes it throw, which ends the chain at that step with
                        // the earlier substitutions already applied.
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34324), PSTConverterWizard.Properties.Resources.email_replacement_W_PST);
                        // The replacement lookups in this run (34345, 34393, 34405 and on)
                        // reappear below as the replacement texts of the third branch. Changing
                        // one of those entries therefore changes the output of both branches.
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34336), StringStore.Get(34345));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34348), StringStore.Get(34357));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34360), StringStore.Get(34369));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34372), StringStore.Get(34381));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34384), StringStore.Get(34393));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34396), StringStore.Get(34405));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34408), StringStore.Get(34417));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34420), StringStore.Get(34429));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34432), StringStore.Get(34441));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34444), StringStore.Get(34453));
                        // This match is deleted rather than replaced. A deletion shortens the
                        // string and can join its neighbours into text that a later pattern in the
                        // chain then matches.
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34456), "");
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34465), StringStore.Get(34474));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34477), StringStore.Get(34486));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34489), StringStore.Get(34498));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34501), StringStore.Get(34510));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34513), StringStore.Get(34522));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34525), StringStore.Get(34534));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34537), StringStore.Get(34546));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34549), StringStore.Get(34558));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34561), StringStore.Get(34570));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34573), StringStore.Get(34582));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34585), StringStore.Get(34594));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34597), StringStore.Get(34606));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34609), StringStore.Get(34618));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34621), StringStore.Get(34630));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34633), StringStore.Get(34642));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34645), StringStore.Get(34654));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34657), StringStore.Get(34666));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34669), StringStore.Get(34678));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34681), StringStore.Get(34690));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34693), StringStore.Get(34702));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34705), StringStore.Get(34714));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34717), StringStore.Get(34726));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34729), StringStore.Get(34738));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34741), StringStore.Get(34750));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34753), StringStore.Get(34762));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34765), StringStore.Get(34774));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34777), StringStore.Get(34786));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34789), StringStore.Get(34798));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34801), StringStore.Get(34810));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34813), StringStore.Get(34822));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34825), StringStore.Get(34834));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34837), StringStore.Get(34846));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34849), StringStore.Get(34858));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34861), StringStore.Get(34870));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34873), StringStore.Get(34882));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34885), StringStore.Get(34894));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34897), StringStore.Get(34906));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34909), StringStore.Get(34918));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34921), StringStore.Get(34930));
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34933), StringStore.Get(34942));
                        // Deletes its match, like the next step, so the chain ends with deletions
                        // followed by one final substitution.
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34945), "");
                        // Lookup 34964 is deleted here, yet the third branch writes the same
                        // lookup in as a replacement, so the two branches treat that text in
                        // opposite ways.
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(34964), "");
                        // The last step of this branch searches for lookup 5904, which the third
                        // branch produces as a replacement. Because this step runs last, its
                        // output is never rewritten by another step of this branch.
                        PSTfilepath = PSTfilepath.Replace(StringStore.Get(5904), StringStore.Get(24612));
               
                    }
                
                
                
                }
                else if (PSTfilepath.IndexOf(StringStore.Get(25834), 0) > 0)
                {
                    // This branch runs only when neither prefix is present and marker 25834
                    // appears at index 1 or later; the test is > 0, so a path that starts with the
                    // marker is left unchanged. Unlike the second branch, no marker is stripped
                    // first and no second marker is required. This first step writes in lookup
                    // 34964, the text that the second branch deletes.
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(34967), StringStore.Get(34964));
                    // Most replacements in the first part of this chain are the same lookups the
                    // second branch produces (34393, 34405, 34417 and on), each paired with a
                    // different search key. Both branches thus map their own inputs onto a shared
                    // set of outputs.
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(34978), StringStore.Get(34393));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(34989), StringStore.Get(34405));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35000), StringStore.Get(34417));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35011), StringStore.Get(34429));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35022), StringStore.Get(34441));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35033), StringStore.Get(34453));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35044), StringStore.Get(34474));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35055), StringStore.Get(34486));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35066), StringStore.Get(34498));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35077), StringStore.Get(34510));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35088), StringStore.Get(34522));
                    // Deletions are scattered through this chain. After each one the text on
                    // either side becomes adjacent, and a later pattern may then match across the
                    // join.
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35099), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35110), StringStore.Get(34570));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35121), StringStore.Get(34582));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35132), StringStore.Get(34594));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35143), StringStore.Get(34606));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35154), StringStore.Get(34618));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35165), StringStore.Get(34630));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35176), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35187), StringStore.Get(34654));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35198), StringStore.Get(34666));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35209), StringStore.Get(34678));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35220), StringStore.Get(34690));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35231), StringStore.Get(34702));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35242), StringStore.Get(34714));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35253), StringStore.Get(34726));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35264), StringStore.Get(34738));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35275), StringStore.Get(34750));
                    // Lookup 34964 is written in a second time, from a different search text than
                    // the first step. Each step only sees what the steps before it left.
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35286), StringStore.Get(34964));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35297), StringStore.Get(34774));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35308), StringStore.Get(34786));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35319), StringStore.Get(34798));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35330), StringStore.Get(34810));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35341), StringStore.Get(34822));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35352), StringStore.Get(34834));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35363), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35374), StringStore.Get(34858));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35385), StringStore.Get(34870));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35396), StringStore.Get(34882));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35407), StringStore.Get(34894));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35418), StringStore.Get(34906));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35429), StringStore.Get(34942));
                    // A run of deletions starts here, broken by a few substitutions. Their
                    // relative order matters wherever one pattern can contain or overlap another,
                    // as in the ordering example in the second branch.
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35440), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35451), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35462), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35473), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35484), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35495), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35506), "");
                    // The replacement here is the same named resource that the second branch uses
                    // in its solidus step.
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35517), PSTConverterWizard.Properties.Resources.email_replacement_qmark_PST);
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35528), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35539), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35550), StringStore.Get(13977));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35561), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35572), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35583), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35594), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35605), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35616), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35627), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35638), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35649), "");
                    // The replacement here is the same named resource that the second branch uses
                    // in its ll step.
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35660), PSTConverterWizard.Properties.Resources.email_replacement_d_PST);
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35671), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35682), "");
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35693), "");
                    // From here, the replacements no longer come from the set shared with the
                    // second branch. Some reuse lookups that appear elsewhere in this method, such
                    // as 5904 and 25834.
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35704), StringStore.Get(35715));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35718), StringStore.Get(3417));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35729), StringStore.Get(35740));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35743), StringStore.Get(35754));
                    // Lookup 5904, which the second branch searches for in its final step, is
                    // produced here instead. No later step in this branch searches for it, so it
                    // survives into the result.
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35757), StringStore.Get(5904));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35768), StringStore.Get(35779));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35784), StringStore.Get(35795));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35798), StringStore.Get(25622));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35809), StringStore.Get(35820));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35823), StringStore.Get(35834));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35837), StringStore.Get(35848));
                    // This writes in the very marker that selected this branch. The method makes a
                    // single pass and does not re-dispatch, so the result can contain the marker
                    // without being processed again in this call.
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35851), StringStore.Get(25834));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35862), StringStore.Get(28190));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35873), StringStore.Get(25628));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35884), StringStore.Get(25934));
                    // This produces the second branch's trailing marker in the output. Because the
                    // branches are exclusive and the method runs once, that marker is not stripped
                    // in this call.
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35895), PSTConverterWizard.Properties.Resources.email_import_base64_encoded_prefix_PST_trailing);
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35906), StringStore.Get(25781));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35917), StringStore.Get(35928));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35931), StringStore.Get(35942));
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35945), StringStore.Get(35956));
                    // The chain ends with a deletion, and no later step can bring the removed text
                    // back. If any step above threw, control jumps to the empty catch and the
                    // remaining steps, this one included, are skipped, leaving a partly rewritten
                    // path.
                    PSTfilepath = PSTfilepath.Replace(StringStore.Get(35959), "");
                }
            }
            catch
            {
            }

            

            

        }
    }
}
