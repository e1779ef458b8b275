/*
 * Checks and stores product licences in the Windows registry. A serial number and a 4-hex machine
 * value are encoded into a registration code (RC); an activation code (AC) built against that RC
 * carries a validity length in days plus the licensed product and component ids, and both are
 * checked by decoding with a key taken from the RC's first byte. PIA is the entry point: FRAI
 * picks a stored record from the machine and user hives, the SN/RC/AC chain is verified, and CTE
 * tests the stored timer pair; failing that, a grace period may be seeded by SGP and tested by
 * CGPE. Time values are stored as tick counts shifted by fixed offsets, so each writer and reader
 * of a field must use the same offset.
 */
using Tallenex.Products;
using Tallenex.Products.Licence;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Tallenex.Products.Licence
{
	/// <summary>
	/// Stateless helpers; every member is static and all persistent state lives in registry keys
	/// under RegistryInformation.LicenceKeyPath.
	/// </summary>
	internal class Activation
	{
		/// <summary>
		/// Upper bound on the day count decoded from an activation code; DAC rejects anything
		/// outside 1..VDL.
		/// </summary>
		internal const int VDL = 4000;

		/// <summary>
		/// Fallback grace-period length returned by GET_GPVD when no product parameter applies.
		/// </summary>
		internal const int GPVD = 3;

		//  МЕТОД ВОЗВРАЩАЕТ КОММЕРЧЕСКУЮ ВЕРСИЮ ПРОДУКТА

		//  ЕСЛИ ПРОДУКТ ОПРЕДЕЛЕН В APP.STORE, ТО ВОЗВРАЩАЕТ 14
		//  В ОСТАЛЬНЫХ СЛУЧАЯХ ВОЗВРАЩАЕТ 3

		public static int GET_GPVD(Package p)
		{
			// Any exception, a null package or null parameters falls through to the GPVD default
			// below.
			try
			{
				if (p != null && p.Parameters != null)
				{
					int productID = 0;
					Int32.TryParse(p.Parameters.GetValue("ProductID"), out productID);
					if (productID != 0)
					{
						// (int)(Math.PI / 4 * 10^5) truncates to 78539, so a ProductID of 78553
						// yields 14. SGP adds the same offset when it stores GPVD and CGPE
						// subtracts it again.
						int gpvd = productID - (int)(Math.PI / 4 * Math.Pow(10, 5));
						return gpvd;
					}
					else
					{
						// Only reached when ProductID is missing, unparsable or zero.
						if (Manager.IsAppStore(p))
						{
							return 14;    // ЭТО ДЛЯ APP.STORE
						}
					}
				}
			}
			catch
			{
			}
			return GPVD;
		}

		//  МЕТОД ВОЗВРАЩАЕТ ИДЕНТИФИКАТОР КОММЕРЧЕСКОГО ПРОДУКТА
		//  ДЛЯ ТЕСТОВОЙ ВЕРСИИ ВОЗВРАЩАЕТ 0

		public static long GET_GPPT(Package p)
		{
			// Returns the parsed ProductUniqueID, or 0 when the package, its parameters or the
			// value is missing, unparsable, or an exception occurs.
			try
			{
				if (p != null && p.Parameters != null)
				{
					long productUniqueID = 0;
					if (Int64.TryParse(p.Parameters.GetValue("ProductUniqueID"), out productUniqueID))
					{
						return productUniqueID;
					}
				}
			}
			catch
			{
			}
			return 0;
		}

		/// <summary>
		/// Null returns false; otherwise the whole string must be three digits, a dash and eight
		/// digits.
		/// </summary>
		internal static bool CSNF(string sn)
		{
			if (sn != null)
			{
				string sn_format = "^[0-9]{3}-[0-9]{8}$"; //"xxx-xxxxxxxx"
				return Regex.Match(sn, sn_format).Success;
			}
			return false;
		}

		/// <summary>
		/// The all-zero serial also passes CSNF, so callers that need to tell them apart must test
		/// this separately.
		/// </summary>
		internal static bool ITSNF(string sn) //IS THIS TEST SERIAL NUMBER FORMAT ? т.е. Является ли формат серийного номера тестовым
		{
			if (sn != null)
			{
				return sn == "000-00000000";
			}
			return false;
		}

		/// <summary>
		/// Only uppercase hex matches, which is what ITH produces. At least one product group is
		/// required, and each product group must be followed by at least one 4-hex component group.
		/// </summary>
		internal static bool CRCF(string rc)
		{
			if (rc != null)
			{
				string rc_format = "^[0-9A-F]{4}-[0-9A-F]{4}(-[0-9A-F]{8}(-[0-9A-F]{4}){1,}){1,}$"; //"xxxx-xxxx-xxxxxxxx-xxxx[-xxxxxxxx-xxxx...]"
				return Regex.Match(rc, rc_format).Success;
			}
			return false;
		}

		/// <summary>
		/// Same hex rules as CRCF, but the product/component tail is optional, so a bare two-group
		/// code is accepted here.
		/// </summary>
		internal static bool CACF(string ac)
		{
			if (ac != null)
			{
				string ac_format = "^[0-9A-F]{6}-[0-9A-F]{6}(-[0-9A-F]{8}(-[0-9A-F]{4}){1,}){0,}$"; //"xxxxxx-xxxxxx[-xxxxxxxx-xxxx...]"
				return Regex.Match(ac, ac_format).Success;
			}
			return false;
		}

		/// <summary>
		/// Scans every product subkey under the licence root in both hives, keeps records whose
		/// RC/AC pass CAC for the requested ids, and picks the one with the largest decoded TT.
		/// Returns null when nothing qualifies. includes_pcids must hold at least one entry because
		/// its first Pid is indexed below.
		/// </summary>
		internal static RAI FRAI(PCIDS includes_pcids)	//   ВЫБОРКА ЛИЦЕНЗИОННОЙ ИНФОРМАЦИИ ЧЕРЕЗ ВЫБОР НАЙБОЛЬШЕГО СЕРИЙНОГО НОМЕРА И МАКСИМАЛЬНЫЙ СУММАРНЫЙ ТАЙМЕР  (ТОЛЬКО СПЕЦИФИЧЕСКИЙ МОДУЛЬ)
		{
			RAI rai = null;
			// Keyed by the allUsers flag, so there are at most two entries: true for the machine
			// hive, false for the user hive.
			Dictionary<bool, RegistryKey> keys = new Dictionary<bool, RegistryKey>();
			string LicenceKeyPath = RegistryInformation.LicenceKeyPath;
			RegistryKey localMachineSoftwareProductLicenceUniteKey = RegistryInformation.GetMachineOrUserKey(true).OpenSubKey(LicenceKeyPath, RegistryKeyPermissionCheck.ReadSubTree);
			if (localMachineSoftwareProductLicenceUniteKey != null)
			{
				keys[true]=localMachineSoftwareProductLicenceUniteKey;
			}
			RegistryKey currentUserSoftwareProductLicenceUniteKey = RegistryInformation.GetMachineOrUserKey(false).OpenSubKey(LicenceKeyPath, RegistryKeyPermissionCheck.ReadSubTree);
			if (currentUserSoftwareProductLicenceUniteKey != null)
			{
				keys[false] = currentUserSoftwareProductLicenceUniteKey;
			}
			long m_TotalMax = 0;
			if (keys.Count > 0)
			{
				foreach (KeyValuePair<bool, RegistryKey> keyPair in keys)
				{
					bool allUsers = keyPair.Key;
					// Each subkey name is taken as a product id and read back through LRAI with
					// the same hive flag.
					foreach (string LicencedPid in keyPair.Value.GetSubKeyNames())
					{
						RAI new_rai = LRAI(LicencedPid, allUsers);
						if (CAC(new_rai.RC, new_rai.AC, includes_pcids))
						{
							// GTT adds the storage offset back, so comparisons happen on real tick
							// counts; unparsable TT gives "" and the record is skipped.
							string tt_or_gpedt = GTT(new_rai.TT);
							long total = 0;
							if (Int64.TryParse(tt_or_gpedt, out total))
							{
								// A strict comparison, so on equal totals the record examined
								// first is kept.
								if (total > m_TotalMax)
								{
									rai = new_rai;
									m_TotalMax = total;
								}
							}
						}
					}
				}
			}
			// The grace-period record always lives in the user hive under the first requested
			// product id. It wins only if its decoded end date is later than the best activation
			// timer.
			RAI new_ex_rai = LRAI(includes_pcids[0].Pid, false);
			if (new_ex_rai != null)
			{
				string gpedt = GTT(new_ex_rai.GPEDT);
				long total = 0;
				if (Int64.TryParse(gpedt, out total))
				{
					if (total > m_TotalMax)
					{
						rai = new_ex_rai;
						m_TotalMax = total;
					}
				}
			}
			return rai;
		}

		/// <summary>
		/// Builds an RAI from the product key in the chosen hive, or returns null when the key does
		/// not exist. Missing values come back as empty strings, not null.
		/// </summary>
		internal static RAI LRAI(string pid, bool allUsers)	//   ВЫБОРКА ЛИЦЕНЗИОННОЙ ИНФОРМАЦИИ ПО ИДЕНТИФИКАТОРУ ПРОДУКТА
		{
			string regKeyPath = GRP(pid);
			RegistryKey licenceProductIDKey = RegistryInformation.GetMachineOrUserKey(allUsers).OpenSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadSubTree);
			RAI rai = null;
			if (licenceProductIDKey != null)
			{
				rai = new RAI(pid,allUsers);
				rai.SN = licenceProductIDKey.GetValue("SN", "") as string;
				rai.RC = licenceProductIDKey.GetValue("RC", "") as string;
				rai.AC = licenceProductIDKey.GetValue("AC", "") as string;
				// The value names for these two fields are built from byte arrays; SRAI builds the
				// same names, so the two must stay in step.
				rai.SNT = licenceProductIDKey.GetValue(Encoding.Default.GetString(new byte[] { 0x53, 0x4e, 0x54 }), "") as string;
				rai.RCT = licenceProductIDKey.GetValue(Encoding.Default.GetString(new byte[] { 0x52, 0x43, 0x54 }), "") as string;
				string lrt = licenceProductIDKey.GetValue("LRT", "") as string;
				string lrtUsers = null;
				// For machine records, the user hive's last run time is read too, so whichever
				// hive was written later can be used.
				if (allUsers)
				{
					RegistryKey licenceProductIDKeyUsers = RegistryInformation.GetMachineOrUserKey(false).OpenSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadSubTree);
					if (licenceProductIDKeyUsers != null)
					{
						lrtUsers = licenceProductIDKeyUsers.GetValue("LRT", "") as string;
						licenceProductIDKeyUsers.Close();
					}
				}
				// When both values exist but either fails to parse, LRT is left null; when only
				// one exists, it is used as-is. The user value is preferred.
				if(!String.IsNullOrEmpty(lrt)&&!String.IsNullOrEmpty(lrtUsers))
				{
					long totalMachine = 0;
					long totalUsers = 0;
					if (Int64.TryParse(lrt, out totalMachine) && Int64.TryParse(lrtUsers, out totalUsers))
					{
						// Example: machine "500", user "800" gives LRT "800", the later stored
						// tick value.
						rai.LRT = Math.Max(totalMachine, totalUsers).ToString();
					}
				}
				else if(!String.IsNullOrEmpty(lrtUsers))
				{
					rai.LRT = lrtUsers;
				}
				else if(!String.IsNullOrEmpty(lrt))
				{
					rai.LRT = lrt;
				}
				rai.RT = licenceProductIDKey.GetValue("RT", "") as string;
				rai.TT = licenceProductIDKey.GetValue("TT", "") as string;
				rai.GPSDT = licenceProductIDKey.GetValue("GPSDT", "") as string;
				rai.GPEDT = licenceProductIDKey.GetValue("GPEDT", "") as string;
				rai.GPVD = licenceProductIDKey.GetValue("GPVD", "") as string;
				licenceProductIDKey.Close();
			}
			return rai;
		}

		/// <summary>
		/// Writes the record to the hive chosen by r.AU, creating the key if needed. Null fields
		/// are skipped so existing values survive. LRT is never written here; SLRT owns it.
		/// </summary>
		internal static void SRAI(RAI r)	//  СОХРАНЕНИЯ ЛИЦЕНЗИОННОЙ ИНФОРМАЦИИ
		{
			string regKeyPath = GRP(r.PID);
			RegistryKey keyAU = RegistryInformation.GetMachineOrUserKey(r.AU).OpenSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
			if (keyAU == null)
			{
				keyAU = RegistryInformation.GetMachineOrUserKey(r.AU).CreateSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
			}
			if (r.SN != null)
			{
				keyAU.SetValue("SN", r.SN);
			}
			if (r.RC != null)
			{
				keyAU.SetValue("RC", r.RC);
			}
			if (r.AC != null)
			{
				keyAU.SetValue("AC", r.AC);
			}
			if (r.SNT != null)
			{
				keyAU.SetValue(Encoding.Default.GetString(new byte[] { 0x53, 0x4e, 0x54 }), r.SNT);
			}
			if (r.RCT != null)
			{
				keyAU.SetValue(Encoding.Default.GetString(new byte[] { 0x52, 0x43, 0x54 }), r.RCT);
			}
			if (r.RT != null)
			{
				keyAU.SetValue("RT", r.RT);
			}
			if (r.TT != null)
			{
				keyAU.SetValue("TT", r.TT);
			}
			if (r.GPSDT != null)
			{
				keyAU.SetValue("GPSDT", r.GPSDT);
			}
			if (r.GPEDT != null)
			{
				keyAU.SetValue("GPEDT", r.GPEDT);
			}
			if (r.GPVD != null)
			{
				keyAU.SetValue("GPVD", r.GPVD);
			}
			keyAU.Close();
		}

		/// <summary>
		/// Probes write access to HKEY_LOCAL_MACHINE by writing and removing a value under the
		/// product key. Any exception returns false. A newly created key is left in place.
		/// </summary>
		internal static bool TRAR(string pid)		//   ТЕСТ ИЗМЕНЕНИЯ ДАННЫХ В КЛАСТЕ РЕГИСТРА HKEY_LOCAL_MACHINE
		{
			try
			{
				string regKeyPath = GRP(pid);
				RegistryKey unit_test_key = Registry.LocalMachine.OpenSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
				if (unit_test_key == null)
				{
					unit_test_key = Registry.LocalMachine.CreateSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
				}
				// Two writes and a delete exercise set and delete permission; the probe value does
				// not outlive the call.
				unit_test_key.SetValue("TestTAR", "1");
				unit_test_key.SetValue("TestTAR", "0");
				unit_test_key.DeleteValue("TestTAR");
				return true;
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Uses the current machine's 4-hex value from GCI.
		/// </summary>
		internal static string GRC(string sn, PCIDS pcids)	//  ВОЗВРАТ КОДА РЕГИСТРАЦИИ
		{
			string ci = GCI();
			return GRC(sn, ci, pcids);
		}

		/// <summary>
		/// Stores the current time, shifted by a fixed offset, as LRT in both hives. Failures are
		/// swallowed.
		/// </summary>
		internal static void SLRT(string pid)	//  SAVE LAST RUN TIME	//  СОХРАНЕНИЕ ВРЕМЕНИ ПОСЛЕДНЕГО ЗАПУСКА
		{
			string regKeyPath = GRP(pid);
			// CTE, CGPE, LRAI and CEDU_CLRT add this same offset back before comparing, so it must
			// stay identical in all of them.
			DateTime d = new DateTime(DateTime.Now.Ticks - 612345678912345678L);
			string dt = d.Ticks.ToString();
			try
			{
				RegistryKey keyMachine = RegistryInformation.GetMachineOrUserKey(true).OpenSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
				if (keyMachine == null)
				{
					keyMachine = RegistryInformation.GetMachineOrUserKey(true).CreateSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
				}
				keyMachine.SetValue("LRT", dt);
				keyMachine.Close();
			}
			catch (Exception)
			{
			}
			// A separate try, so the user-hive write still happens when the machine hive is not
			// writable.
			try
			{
				RegistryKey keyUsers = RegistryInformation.GetMachineOrUserKey(false).OpenSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
				if (keyUsers == null)
				{
					keyUsers = RegistryInformation.GetMachineOrUserKey(false).CreateSubKey(regKeyPath);
				}
				keyUsers.SetValue("LRT", dt);
				keyUsers.Close();
			}
			catch (Exception)
			{
			}
		}

		//  РЕГИСТРАЦИОННАЯ ИНФОРМАЦИЯ
		//
		// 	SN - СЕРИЙНЫЙ НОМЕР
		// 	RC - ПРЕД АКТИВАЦИОННЫЙ КОД
		// 	AC - АКТИВАЦИОННЫЙ КОД
		// 	RT - АКТИВАЦИОННЫЙ ТАЙМЕР

		internal static bool PIA(PCIDS includes_pcids, bool gpe, out RAI r, out bool gpl, out bool ex, int GPVD_PCKG, long predefinedTicks)	//  PRODUCT IS ACTIVATED	//  ПРОДУКТ АКТИВИРОВАН НА ДАННОЙ МАШИНЕ ?? т.е. верифицирован лицензионный сертификат.
		{
			// The out flags report the outcome: gpl is set when the grace-period branch decided
			// the result, and ex is set when the checked period is expired or its values could not
			// be decoded.
			r = FRAI(includes_pcids);
			gpl = false;
			ex = false;
			if (r != null)
			{
				// Passing null for the ids means only the serial/RC binding and the machine value
				// are checked here; product coverage is checked by CAC next.
				if (CRC(r.SN, r.RC, null))   // TRUE WHEN THE BOUND OF SN AND RC IS CONTINUOUS
				{
					if (CAC(r.RC, r.AC, includes_pcids))    // TRUE WHEN THE BOUND OF AC AND RC IS CONTINUOUS
					{
						PCIDS full_includes_pcids;
						string vd;
						// The decoded day count vd is what CTE compares the RT/TT span against.
						if (DAC(r.RC, r.AC, out full_includes_pcids, out vd))
						{
							bool timesReset;
							bool result = CTE(vd, r.RT, r.TT, r.LRT, out ex, out timesReset);  // TRUE WHEN THE CURRENT TIMER SATISFY THE CONTINUOUS FIXED BY AC
							// The replacement RT and TT both decode to the same instant, so their
							// span is zero days. DAC only accepts day counts of at least 1, so
							// later CTE calls fail the span check.
							if (timesReset)
							{
								r.RT = (new DateTime(2000, 1, 1, 0, 0, 0, 0).Ticks - 200903051510000000L).ToString();
								r.TT = (new DateTime(2000, 1, 1, 0, 0, 0, 0).Ticks - (long)(Math.PI * Math.Pow(10, 17))).ToString();
								SRAI(r);
							}
							// The last run time is refreshed on every decided check, whether it
							// passed or failed.
							SLRT(includes_pcids[0].Pid);
							return result;
						}
					}
				}
			}
			// Reached when there is no record or any step of the SN/RC/AC chain failed. Without
			// gpe the product is simply not activated.
			if (gpe)
			{
				gpl = true;
				// A grace period is seeded only when none of its three fields is stored; the
				// record is then reread from the user hive where SGP wrote it.
				if (r == null || (String.IsNullOrEmpty(r.GPVD) && String.IsNullOrEmpty(r.GPSDT) && String.IsNullOrEmpty(r.GPEDT)))
				{
					SGP(includes_pcids[0].Pid, GPVD_PCKG, predefinedTicks);
					r = LRAI(includes_pcids[0].Pid, false);
				}
				bool timesReset;
				bool result = CGPE(r.GPVD, r.GPSDT, r.GPEDT, r.LRT, out ex, out timesReset);  // TRUE WHEN THE CURRENT TIMER SATISFY THE CONTINUOUS FIXED BY AC
				// As with the activation timer, the rewritten start and end decode to the same
				// instant, so the span check fails afterwards unless the stored GPVD decodes to
				// zero.
				if (timesReset)
				{
					r.GPSDT = (new DateTime(2001, 1, 1, 0, 0, 0, 0).Ticks - 201207041612000000L).ToString();
					r.GPEDT = (new DateTime(2001, 1, 1, 0, 0, 0, 0).Ticks - (long)(Math.PI * Math.Pow(10, 17))).ToString();
					SRAI(r);
				}
				SLRT(includes_pcids[0].Pid);
				return result;
			}
			return false;
		}

		/// <summary>
		/// Adds the π-based storage offset back to a stored TT or GPEDT. Returns "" when the input
		/// does not parse, which FRAI treats as no candidate.
		/// </summary>
		internal static string GTT(string ttORgpet)
		{
			long tp = 0;
			if(Int64.TryParse(ttORgpet,out tp))
			{
				 return (tp + (long)(Math.PI * Math.Pow(10, 17))).ToString();
			}
			return "";
		}
		
		/// <summary>
		/// Returns true only when the activation timer is intact and not expired. tc reports an
		/// inconsistency: a last run more than 24 h ahead of now, RT more than 24 h after TT, or a
		/// span that differs from vd. ex reports expiry or a decode failure.
		/// </summary>
		private static bool CTE(string vd, string rt, string tt, string lrt, out bool ex, out bool tc)
		{
			tc = false;
			ex = false;
			try
			{
				long ts = 0, tp = 0;
				int vde = 0;
				if (Int64.TryParse(rt, out ts) && Int64.TryParse(tt, out tp) && Int32.TryParse(vd, out vde))
				{
					// Each stored value is shifted back with its own offset; the values must match
					// those used when RT and TT were written.
					DateTime rtDT = new DateTime(ts + 200903051510000000L);
					DateTime ttDT = new DateTime(tp + (long)(Math.PI * Math.Pow(10, 17)));
					DateTime currentDT = DateTime.Now;
					// A last run more than a day in the future means the current clock is behind
					// an earlier run.
					if (lrt != null && !String.IsNullOrEmpty(lrt))
					{
						long llr = 0;
						if (Int64.TryParse(lrt, out llr))
						{
							DateTime lrtDT = new DateTime(llr + 612345678912345678L);
							if ((lrtDT - currentDT).TotalHours > 24)
							{
								tc = true;
								return false;
							}
						}
					}
					if ((rtDT - ttDT).TotalHours > 24)
					{
						tc = true;
						return false;
					}
					// Example: vd "365" requires TT to lie exactly 365 whole days after RT.
					if ((ttDT - rtDT).Days != vde)
					{
						tc = true;
						return false;
					}
					// Expiry allows 24 h past the end time before ex is set.
					if ((currentDT - ttDT).TotalHours > 24)
					{
						ex = true;
						return false;
					}
					return true;
				}
			}
			catch (Exception)
			{
				// Typically reached when an offset sum lies outside DateTime's valid tick range.
				ex = true;
				return false;
			}
			return false;
		}

		/// <summary>
		/// Creates a grace-period record in the user hive running GPVD_PCKG days from now, or from
		/// predefinedTicks when that is non-zero.
		/// </summary>
		private static void SGP(string pid, int GPVD_PCKG, long predefinedTicks)
		{
			string regKeyPath = GRP(pid);
			DateTime n = DateTime.Now;
			long n_tks = n.Ticks;
			if (predefinedTicks != 0)
			{
				n_tks = predefinedTicks;
			}
			RAI r = new RAI(pid, false);
			r.GPSDT = (n_tks - 201207041612000000L).ToString();
			// The end time is the start plus GPVD_PCKG whole days, so CGPE's day-span check
			// matches it exactly.
			r.GPEDT = (n_tks + new TimeSpan(GPVD_PCKG, 0, 0, 0).Ticks - (long)(Math.PI * Math.Pow(10, 17))).ToString();
			// Example: GPVD_PCKG 14 is stored as "78553".
			r.GPVD = (GPVD_PCKG + (int)(Math.PI / 4 * Math.Pow(10, 5))).ToString();
			SRAI(r);
		}

		/// <summary>
		/// The grace-period counterpart of CTE, with the same checks, but using the grace-period
		/// offsets and a day count recovered from GPVD.
		/// </summary>
		private static bool CGPE(string gpvd, string gpsdt, string gpedt, string lrt, out bool ex, out bool gpc)
		{
			gpc = false;
			ex = false;
			try
			{
				long ds = 0, de = 0;
				int gpve = 0;
				if (Int64.TryParse(gpsdt, out ds) && Int64.TryParse(gpedt, out de) && Int32.TryParse(gpvd, out gpve))
				{
					// Reverses the offset added by SGP; "78553" gives 14.
					int gpvd_cp = gpve - (int)(Math.PI / 4 * Math.Pow(10, 5));
					DateTime dsd = new DateTime(ds + 201207041612000000L);
					DateTime ded = new DateTime(de + (long)(Math.PI * Math.Pow(10, 17)));
					DateTime currentDT = DateTime.Now;
					if (lrt != null && !String.IsNullOrEmpty(lrt))
					{
						long llr = 0;
						if (Int64.TryParse(lrt, out llr))
						{
							DateTime lrtDT = new DateTime(llr + 612345678912345678L);
							if ((lrtDT - currentDT).TotalHours > 24)
							{
								gpc = true;
								return false;
							}
						}
					}
					if ((dsd - ded).TotalHours > 24)
					{
						gpc = true;
						return false;
					}
					if ((ded - dsd).Days != gpvd_cp)
					{
						gpc = true;
						return false;
					}
					if ((currentDT - ded).TotalHours > 24)
					{
						ex = true;
						return false;
					}
					return true;
				}
			}
			catch (Exception)
			{
				ex = true;
				return false;
			}
			return false;
		}

		/// <summary>
		/// Product key path: the licence root, a backslash, then the id.
		/// </summary>
		private static string GRP(string pi)
		{
			string regKeyPath = RegistryInformation.LicenceKeyPath + "\\" + pi;
			return regKeyPath;
		}

		/// <summary>
		/// Returns null when the serial fails CSNF. Output layout: two key hex chars, two random
		/// hex chars, a dash, the machine value, then each product id and its component ids
		/// ESTH-encoded with key sk, each group preceded by a dash.
		/// </summary>
		private static string GRC(string sn, string ci, PCIDS pcids)  //   GENERATE REGISTRATION CODE
		{
			if (CSNF(sn))	//   'VALIDATE SERIAL NUMBER FORMAT
			{
				// sk is in 0..46, so sk + 100 is 100..146, which is always two hex chars (64..92).
				// DRC and DAC recover sk by subtracting 100.
				int sk = GSS(sn + ci) * 7 % 47;
				string rc = "";
				rc += ITH(sk + 100);//  КОНТРОЛЬНЫЙ КОД-1
				// Next(16, 255) returns 16..254, which is always two hex chars, so the first group
				// is always four characters.
				rc += ITH(new Random().Next(16, 255));    //  КОНТРОЛЬНЫЙ КОД-2
				rc += "-";
				// The machine value sits at positions 5-8, where DRC reads it back.
				rc += ci;	//  КОНТРОЛЬ МАШИНЫ
				// 4-char product ids encode to 8 hex chars and 2-char component ids to 4, matching
				// the group widths CRCF requires.
				foreach (PCID pcid in pcids)
				{
					rc += "-";
					string p = pcid.Pid;
					rc += ESTH(p, sk);
					foreach (string c in pcid.Cids)
					{
						rc += "-";
						rc += ESTH(c, sk);
					}
				}
				return rc;
			}
			else
			{
				return null;
			}
		}

		//return false
		//	if the algorithm are inconsistent
		//

		internal static bool DRC(string sn, string rc, out string ci, out PCIDS pcids) //   DECODE REGISTRATION CODE
		{
			// Returns false on a bad format, a key mismatch, or a component that appears before
			// any product. Otherwise ci holds the embedded machine value and pcids holds the
			// decoded groups.
			ci = null;
			pcids = new PCIDS();
			if (!CSNF(sn))	//   'VALIDATE SERIAL NUMBER FORMAT
			{
				return false;
			}
			if (!CRCF(rc))	//   'VALIDATE RC FORMAT
			{
				return false;
			}
			// Characters 5-8 are the machine value written by GRC; together with the serial they
			// recompute the key that must equal the embedded one.
			ci = rc.Substring(5, 4);
			int sk = GSS(sn + ci) * 7 % 47;	//  SECRET KEY GENERATE
			int nsk = 0;
			try
			{
				nsk = HTI(rc.Substring(0, 2)) - 100;	//  NUMBER SECRET KEY
			}
			catch (Exception)
			{
				return false;
			}
			if (sk != nsk)
			{
				return false;
			}
			// Everything after position 9 holds the product and component groups.
			string[] ss = rc.Substring(10).Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string s in ss)
			{
				string h = EHTS(s, sk);
				// Decoded length decides the role: 4 chars start a new product and 2 chars add a
				// component to the latest product. Any other length, including "" from a failed
				// decode, is skipped.
				if (h.Length == 4)
				{
					pcids.Add(new PCID(h));
				}
				else if (h.Length == 2)
				{
					if(pcids.Count==0)
					{
						return false;		//		'SOMETHING IS WRONG
					}
					pcids[pcids.Count-1].Cids.Add(h);
				}
			}
			return true;
		}

		/// <summary>
		/// Position-weighted sum of character codes. Example: "AB" gives 65*1 + 66*2 = 197.
		/// </summary>
		internal static int GSS(string s)   //   GET SUM SYMBOLS
		{
			int i = 0;
			for (int j = 0; j <= s.Length - 1; j++)
			{
				i = i + s[j] * (j + 1);
			}
			return i;
		}

		/// <summary>
		/// Throws on empty or non-hex input; callers catch this.
		/// </summary>
		internal static int HTI(string h)   //   HEX TO INTEGER
		{
			int num = int.Parse(h, System.Globalization.NumberStyles.HexNumber);
			return num;
		}

		/// <summary>
		/// Pads to an even length: 5 becomes "05" and 256 becomes "0100". Hex letters are
		/// uppercase.
		/// </summary>
		internal static string ITH(int n)   //   INTEGER TO HEX
		{
			string h = n.ToString("X");
			if ((h.Length % 2) != 0)
			{
				h = "0" + h;
			}
			return h;
		}

		/// <summary>
		/// Each character is shifted by the key plus three times its index. Example: ESTH("AB", 10)
		/// gives 75 then 79, so "4B4F".
		/// </summary>
		internal static string ESTH(string s, int ic)   //   ENCODING STRING TO HEX
		{
			string h = "";
			for (int i = 0; i <= s.Length - 1; i++)
			{
				h = h + ITH(s[i] + ic + i * 3);
			}
			return h;
		}

		/// <summary>
		/// Inverse of ESTH: "4B4F" with key 10 gives "AB". Any failure, including odd length or
		/// empty input, makes the whole result "".
		/// </summary>
		private static string EHTS(string h, int ic)  //   DECODING HEX TO STRING
		{
			string s = "";
			// The loop runs (Length-1)/2 + 1 times, so an odd or empty input indexes past the end
			// and ends in the catch.
			for (short i = 0; i <= ((h.Length - 1) / 2); i++)
			{
				try
				{
					s = s + (char)(HTI(h[i * 2].ToString() + h[i * 2 + 1].ToString()) - ic - i * 3);
				}
				catch (Exception)
				{
					return "";
				}
			}
			return s;
		}

		/// <summary>
		/// Upper-cased name, GSS, hex, padded and cut to the last four chars. Example: "AB" gives
		/// 197, "C5", then "00C5".
		/// </summary>
		private static string GCI(string cn)	//   GAIN CONTROL INFO
		{
			string i = ITH(GSS(cn.ToUpper())).PadLeft(4, '0');
			i = i.Substring(i.Length - 4, 4);
			return i;
		}

		private static string GCI()		//   GAIN CONTROL INFO
		{
			return GCI(Environment.MachineName);
		}
		
		/// <summary>
		/// The RC must decode with this serial, carry the given machine value, and, when
		/// includes_pcids is non-null, list every requested product with all its requested
		/// components.
		/// </summary>
		private static bool CRC(string sn, string rc, string ci, PCIDS includes_pcids)    //   CRAZE REGISTRATION CODE
		{
			if (!CSNF(sn))	//   'VALIDATE SERIAL NUMBER FORMAT
			{
				return false;
			}
			if (!CRCF(rc))	//   'VALIDATE RC FORMAT
			{
				return false;
			}
			string m_ci;
			PCIDS pcids;
			if(!DRC(sn,rc,out m_ci, out pcids))
			{
				return false;
			}
			if(m_ci!=ci)
			{
				return false;
			}
			if (includes_pcids != null)
			{
				foreach (PCID includes_pcid in includes_pcids)
				{
					PCID pcid = pcids.GetPCID(includes_pcid.Pid);
					if (pcid == null)
					{
						return false;
					}
					foreach (string c in includes_pcid.Cids)
					{
						if(pcid.Cids.Contains(c)==false)
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Uses the current machine's value, so an RC made on another machine name fails.
		/// </summary>
		internal static bool CRC(string sn, string rc, PCIDS includes_pcids)
		{
			string ci = GCI();
			return CRC(sn, rc, ci, includes_pcids);
		}

		/// <summary>
		/// Checks that the AC decodes against this RC, covers the requested ids, and that its
		/// second group equals the value recomputed from the RC.
		/// </summary>
		internal static bool CAC(string rc, string ac, PCIDS includes_pcids)	//   CRAZE ACTIVATION CODE
		{
			if (!CRCF(rc))	//   'VALIDATE RC FORMAT
			{
				return false;
			}
			if (!CACF(ac))	//   'VALIDATE AC FORMAT
			{
				return false;
			}
			PCIDS pcids;
			string vd;
			if (!DAC(rc, ac, out pcids, out vd))
			{
				return false;
			}
			if (includes_pcids != null)
			{
				foreach (PCID includes_pcid in includes_pcids)
				{
					PCID pcid = pcids.GetPCID(includes_pcid.Pid);
					if (pcid == null)
					{
						return false;
					}
					foreach (string c in includes_pcid.Cids)
					{
						if (pcid.Cids.Contains(c) == false)
						{
							return false;
						}
					}
				}
			}
			// s1 is the encoded day count; s3 is everything from the dash after the second group
			// onward, possibly empty.
			string s1 = ac.Substring(0, 6);
			string s3 = ac.Substring(13);
			int skac = GSS(s1 + rc + s3) % 47;
			// The second group is six hex chars cut from the RC encoded with a key derived from
			// the rest of the AC, so the AC only matches the RC it was made for.
			string s2 = ESTH(rc, skac).Substring(10, 6);
			string crac_ac = s1 + "-" + s2 + s3;
			return crac_ac == ac;
		}

		internal static bool DAC(string rc, string ac, out PCIDS pcids, out string vd)  //   DECODE ACTIVATION CODE
		{
			pcids = null;
			vd = null;
			if (!CRCF(rc))	//   'VALIDATE RC FORMAT
			{
				return false;
			}
			if (!CACF(ac))	//   'VALIDATE AC FORMAT
			{
				return false;
			}
			int skac = 0;
			try
			{
				// Uses the same first-byte key as the RC, so the AC is decodable only together
				// with its RC.
				skac = HTI(rc.Substring(0, 2)) - 100;	//  NUMBER SECRET KEY ACTIVATION GENERATE
			}
			catch (Exception)
			{
				return false;
			}			
			// The first six hex chars decode to three characters that are read as hex. Example:
			// "16D" gives 365 days.
			string ds = EHTS(ac.Substring(0, 6), skac);
			int d;
			try
			{
				d = HTI(ds);
			}
			catch (Exception)
			{
				return false;
			}
			vd = d.ToString();
			// vd is set before the range check, so callers can see the decoded value even when it
			// is rejected.
			if (d <= 0 || d > VDL)
			{
				return false;
			}
			pcids = new PCIDS();
			string[] sa = ac.Substring(14).Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
			int k = 1;
			foreach (string s in sa)
			{
				k++;
				// Each group uses its own key: skac*k%47 with k starting at 2. Example: with skac
				// 10 the keys run 20, 30, 40, 3.
				string h = EHTS(s, skac * k % 47);
				if (h.Length == 4)
				{
					pcids.Add(new PCID(h));
				}
				else if (h.Length == 2)
				{
					if (pcids.Count == 0)
					{
						return false;		//		//'SOMETHING IS WRONG
					}
					pcids[pcids.Count - 1].Cids.Add(h);
				}
			}
			return true;
		}

		//  СБРОС ФЛАГОВ ЗАЩИТЫ ОТ КОПИРОВАНИЯ
		internal static void RFCUT(string lpid)
		{
			// Removes the FCUTS subtree for the product from the machine hive, the current user
			// hive and every loaded profile under HKEY_USERS. Each deletion fails silently on its
			// own.
			string path = GRP(lpid) + "\\" + "FCUTS";
			try
			{
				RegistryInformation.GetMachineOrUserKey(true).DeleteSubKeyTree(path);
			}
			catch (Exception)
			{
			}
			try
			{
				RegistryInformation.GetMachineOrUserKey(false).DeleteSubKeyTree(path);
			}
			catch (Exception)
			{
			}
			try
			{
				// Walks every SID under HKEY_USERS, not only the current user's.
				string[] user_sids = Registry.Users.GetSubKeyNames();
				foreach (string user_sid in user_sids)
				{
					string userpath = user_sid + "\\" + GRP(lpid) + "\\" + "FCUTS";
					try
					{
						Registry.Users.DeleteSubKeyTree(userpath);
					}
					catch
					{}
				}
			}
			catch
			{}
		}


		//  УСТАНОВКА ФЛАГОВ ЗАЩИТЫ ОТ КОПИРОВАНИЯ ДЛЯ МАШИНЫ И ДЛЯ ПОЛЬЗОВАТЕЛЯ
		internal static void SFCUT(string lpid, string pid, string cid, string t, string s)
		{
			// Writes FCUT and FCUS under FCUTS\pid\cid in both hives. A null argument leaves that
			// value unchanged, and each hive's failure is swallowed separately.
			string regKeyPath = GRP(lpid) + "\\" + "FCUTS" + "\\" + pid + "\\" + cid;
			try
			{
				RegistryKey keyMachine = RegistryInformation.GetMachineOrUserKey(true).OpenSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
				if (keyMachine == null)
				{
					keyMachine = RegistryInformation.GetMachineOrUserKey(true).CreateSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
				}
				if (t != null)
				{
					keyMachine.SetValue("FCUT", t);
				}
				if (s != null)
				{
					keyMachine.SetValue("FCUS", s);
				}
				keyMachine.Close();
			}
			catch (Exception)
			{
			}
			try
			{
				RegistryKey keyUsers = RegistryInformation.GetMachineOrUserKey(false).OpenSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
				if (keyUsers == null)
				{
					keyUsers = RegistryInformation.GetMachineOrUserKey(false).CreateSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
				}
				if (t != null)
				{
					keyUsers.SetValue("FCUT", t);
				}
				if (s != null)
				{
					keyUsers.SetValue("FCUS", s);
				}
				keyUsers.Close();
			}
			catch (Exception)
			{
			}			
		}

		//  ЧТЕНИЕ ФЛАГОВ ЗАЩИТЫ ОТ КОПИРОВАНИЯ ДЛЯ МАШИНЫ И ДЛЯ ПОЛЬЗОВАТЕЛЯ
		internal static void LFCUT(string lpid, string pid, string cid, out string t, out string s)
		{
			// Merges the flag pair from both hives. If only one hive has FCUT, that hive's pair is
			// returned. When both do, a pair whose FCUS parses as true wins, machine first;
			// otherwise the numeric FCUT values decide.
			t = null;
			s = null;
			string regKeyPath = GRP(lpid) + "\\" + "FCUTS" + "\\" + pid + "\\" + cid;
			string lt = null;
			string lsu = null;
			RegistryKey localKey = RegistryInformation.GetMachineOrUserKey(true).OpenSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadSubTree);
			if (localKey != null)
			{
				lt = localKey.GetValue("FCUT", null) as string;
				lsu = localKey.GetValue("FCUS", null) as string;
				localKey.Close();
			}
			string userKeyT = null;
			string userKeyS = null;
			RegistryKey userKey = RegistryInformation.GetMachineOrUserKey(false).OpenSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadSubTree);
			if (userKey != null)
			{
				userKeyT = userKey.GetValue("FCUT", null) as string;
				userKeyS = userKey.GetValue("FCUS", null) as string;
				userKey.Close();
			}
			if (lt != null && userKeyT != null)
			{
				if (lsu != null)
				{
					bool blsu;
					if (Boolean.TryParse(lsu, out blsu))
					{
						if (blsu)
						{
							t = lt;
							s = lsu;
							return;
						}
					}
				}
				if (userKeyS != null)
				{
					bool buserKeyS;
					if (Boolean.TryParse(userKeyS, out buserKeyS))
					{
						if (buserKeyS)
						{
							t = userKeyT;
							s = userKeyS;
							return;
						}
					}
				}
				// If only one FCUT parses, that hive's pair is kept; if neither parses, both
				// outputs stay null.
				long llt = 0;
				if (Int64.TryParse(lt, out llt))
				{
					t = lt;
					s = lsu;
				}
				long luserKeyT = 0;
				if (Int64.TryParse(userKeyT, out luserKeyT))
				{
					t = userKeyT;
					s = userKeyS;
				}
				// With both values positive, the smaller FCUT wins. Example: machine "500" and
				// user "300" return the user pair.
				if (llt > 0 && luserKeyT > 0)
				{
					if (llt > luserKeyT)
					{
						t = userKeyT;
						s = userKeyS;
					}
					else
					{
						t = lt;
						s = lsu;
					}
				}
				return;
			}
			else if (lt != null)
			{
				t = lt;
				s = lsu;
				return;
			}
			else if (userKeyT != null)
			{
				t = userKeyT;
				s = userKeyS;
				return;
			}
		}


		/// <summary>
		/// Refreshes the last run time only when CEDU_CLRT passes. Any exception returns false.
		/// </summary>
		internal static bool CEDU(Package p, string si)		//  CHECK ENABLING PRODUCT DURING UPDATING
		{
			try
			{
				if (!CEDU_CLRT(p))
				{
					return false;
				}
				SLRT(p.Definition.Id);
				return true;
			}
			catch
			{}
			return false;
		}

		/// <summary>
		/// Needs the installation key under p.RegistryKeyPath with LRF and InstallDate. The encoded
		/// release date must fall on the install day, the current date must be before a fixed
		/// cutoff, the last run must not be more than a day ahead, and the user copy of LRF must
		/// match.
		/// </summary>
		private static bool CEDU_CLRT(Package p)	//  CHECK ENABLING DURING UPDATING CONNECTED TO LAST RUN TIME
		{
			try 
			{
				///  КОНТРОЛЬ ВОЗМОЖНОСТИ ОБНОВЛЕНИЯ В НАСТОЯЩИЙ МОМЕНТ ВРЕМЕНИ
				string pid = p.Definition.Id;
				string regKeyPath = GRP(pid);
				RegistryKey installationKey = RegistryInformation.GetMachineOrUserKey(true).OpenSubKey(p.RegistryKeyPath, RegistryKeyPermissionCheck.ReadSubTree);
				if (installationKey == null)
				{
					return false;
				}
				string lrf = installationKey.GetValue("LRF", "") as string;
				//
				//  У ВСЕХ PRO ВЕРСИЙ С НАПИСАНИЯ ПУБЛИКАЦИИ В ТАБЛИЦЕ РЕГИСТРА (ПО ВСЕЙ МАШИНЕ)
				//		[HKEY_LOCAL_MACHINE\SOFTWARE\XXXXXXXX\XXXXXXXX\XXXXXXXX\{73eab01b-d3d7-4af3-a88f-29e70686fc35}]
				//  ПОЯВЛЯЕТСЯ ПАРАМЕТР LRF ("LAST RELEASE FILE DATE TIME"), ТАМ СОХЕАНЯЕТСЯ ДАТА ВРЕМЯ 
				//  ИЗМЕНЕНИЯ ФАЙЛА {2D2AC888-84CF-4540-86EF-6E4A69E770F0}.EXE (УСТАНОВОЧНЫЙ ФАЙЛ ПРОДУКТА ДАТА ВРЕМЯ В ФОРМАТЕ "ГГГГММДДЧЧММСС")
				//
				if (lrf == "")
				{
					// With no machine LRF, a leftover user LRF is removed so a later copy step
					// starts fresh. A missing user key throws here and is ignored.
					try
					{
						//
						//	С ВЕРСИИ 2.0 В КЛАСТЕ РЕГИСТРА HKEY_USERS\{USER_SID}\SOFTWARE\XXXXXXXX\XXXXXXXX\XXXXXXXX\{PID}
						//	ДОБАВЛЕН ПАРАМЕТР LRF ("LAST RELEASE FILE DATE TIME")
						//
						RegistryInformation.GetMachineOrUserKey(false).OpenSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree).DeleteValue("LRF");
					}
					catch
					{ }
					return false;
				}
				// InstallDate is read as yyyyMMdd; a shorter or non-numeric value throws and the
				// catch returns false.
				string i = installationKey.GetValue("InstallDate", "") as string;
				if (i == "")
                {
                    return false;
                }
				long llrf;
				if(Int64.TryParse(lrf,out llrf))
				{
					int year = Int32.Parse(i.Substring(0, 4));
					int mounth = Int32.Parse(i.Substring(4, 2));
					int day = Int32.Parse(i.Substring(6, 2));
					DateTime idate = new DateTime(year, mounth, day);
					// This offset differs from the LRT offset used elsewhere and must match
					// whatever wrote LRF.
					DateTime relizeDate = new DateTime(llrf + 612345338912345678L);	////	'RELEASE DATE
					if (idate.Date != relizeDate.Date)	//		'TIME DIFFERENT IS OVERFLOW
					{
						return false;
					}
					int dif_days_idate_relizeDate = (DateTime.Now - relizeDate).Days;
					DateTime dateExperience = new DateTime(2014, 6, 1);
					// After the fixed cutoff date, updates are refused regardless of the other
					// data.
					if (DateTime.Now >= dateExperience)
					{
						return false;
					}
				}
				// If the user key is missing, SLRT creates it with a fresh LRT before it is
				// reopened.
				RegistryKey installationKeyUser = RegistryInformation.GetMachineOrUserKey(false).OpenSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
				if(installationKeyUser==null)
				{
					SLRT(pid);
					installationKeyUser = RegistryInformation.GetMachineOrUserKey(false).OpenSubKey(regKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
				}
				string lrt = installationKeyUser.GetValue("LRT", "") as string;
				long llrt;
				if (Int64.TryParse(lrt, out llrt))
				{
					// Same offset as SLRT. An unparsable LRT skips both this check and the LRF
					// comparison.
					DateTime lrtDate = new DateTime(llrt + 612345678912345678);		//	'LAST RUN DATE
					TimeSpan tsTimeLastRun = lrtDate - DateTime.Now;
					if ((lrtDate - DateTime.Now).TotalHours > 24)
					{
						return false;
					}
					// The first successful pass copies the machine LRF into the user key; later
					// passes require the two to be equal.
					string lrfUser = installationKeyUser.GetValue("LRF", "") as string;
					if (lrfUser == "")
					{
						installationKeyUser.SetValue("LRF", lrf);
					}
					else
					{
						if (lrfUser != lrf)
						{
							return false;
						}
					}
				}
				installationKey.Close();
				installationKeyUser.Close();
				return true;
			} 
			catch
			{}
			return false;
		}

		/// <summary>
		/// One product's licence record as raw registry strings; AU picks the hive (true for
		/// machine). Offsets are not removed, so readers decode the values themselves.
		/// </summary>
		internal class RAI
		{
			public bool AU;
			public string PID;
			public string SN = null;
			public string RC = null;
			public string AC = null;
			public string SNT = null;
			public string RCT = null;
			public string LRT = null;
			public string RT = null;
			public string TT = null;
			public string GPSDT = null;
			public string GPEDT = null;
			public string GPVD = null;

			public RAI(string pid, bool au)
			{
				PID = pid;
				AU = au;
			}

			public override string ToString()
			{
				return "RAI(AU = '" + AU.ToString() + "', PID = '" + PID + "', SN = '" + SN + "', RC = '" + RC + "', AC = '" + AC + "', SNT = '" + SNT + "', RCT = '" + RCT + "', LRT = '" + LRT + "', RT = '" + RT + "', TT = '" + TT + "', GPSDT = '" + GPSDT + "', GPEDT = '" + GPEDT + "', GPVD = '" + GPVD + "')";
			}
		}

		internal class PCIDS : List<PCID>
		{
			/// <summary>
			/// Returns the first entry with a matching id, or null.
			/// </summary>
			public PCID GetPCID(string pid)
			{
				return this.Where(p => p.Pid == pid).FirstOrDefault();
			}

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(this.GetType().Name + "{");
				bool first = true;
				foreach (PCID pcid in this)
				{
					if (!first)
					{
						sb.Append(", ");
					}
					sb.Append(pcid);
					first = false;
				}
				sb.Append("}");
				return sb.ToString();
			}
		}

		/// <summary>
		/// A product id together with its component ids, as decoded from an RC or AC.
		/// </summary>
		internal class PCID
		{
			public string Pid;
			public CIDS Cids = new CIDS();

			public PCID(string pid)
			{
				Pid = pid;
			}

			public override string ToString()
			{
				return GetType().Name + "(Pid = '" + Pid + "', Cids = '" + Cids?.ToString() + "')";
			}
		}

		/// <summary>
		/// Component ids of one product, in decode order; duplicates are kept.
		/// </summary>
		internal class CIDS : List<string>
		{
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(this.GetType().Name + "{");
				bool first = true;
				foreach (string cid in this)
				{
					if (!first)
					{
						sb.Append(", ");
					}
					sb.Append(cid);
					first = false;
				}
				sb.Append("}");
				return sb.ToString();
			}
		}
	}
}
