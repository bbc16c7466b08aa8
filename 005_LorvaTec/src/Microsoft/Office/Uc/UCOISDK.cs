/*
 * Declares COM interop types for a communications client. There are enums for client state,
 * contact information fields, subscription refresh rate and interface selectors. There is also an
 * interface that returns authentication info and interface objects for a version string.
 * TypeIdentifier marks each type as embedded, so it is matched to the COM library by GUID and name
 * rather than by assembly. The names and numeric values must therefore stay exactly as the COM
 * side defines them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;

namespace Microsoft.Office.Uc
{
	[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ClientState")]
	public enum ClientState
	{
		/// <summary>
		/// Members take implicit values from 0 upward, so inserting or reordering names changes the
		/// numbers exchanged with COM.
		/// </summary>
		ucClientStateUninitialized,
		ucClientStateSignedOut,
		ucClientStateSigningIn,
		ucClientStateSignedIn,
		ucClientStateSigningOut,
		ucClientStateShuttingDown,
		ucClientStateInitializing
	}
	[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ContactInformationType")]
	public enum ContactInformationType
	{
		ucPresenceAvailability,
		ucPresenceActivityId,
		ucPresenceLocationName,
		ucPresenceTimeZone,
		ucPresenceTimeZoneBias,
		ucPresenceMeetingSubject,
		ucPresenceMeetingLocation,
		ucPresenceActivity,
		ucPresenceCustomActivity,
		ucPresenceIdleStartTime,
		ucPresenceDisplayName,
		ucPresenceLegacyInstantMessageAddresses,
		ucPresencePrimaryEmailAddress,
		ucPresenceEmailAddresses,
		ucPresenceTitle,
		ucPresenceCompany,
		ucPresenceDepartment,
		ucPresenceOffice,
		ucPresenceHomePageUrl,
		ucPresencePhoto,
		ucPresenceDefaultNote,
		ucPresenceDefaultNoteType,
		ucPresencePersonalNote,
		ucPresenceOutOfficeNote,
		ucPresenceSourceNetwork,
		ucPresenceIconUrl,
		ucPresenceIconStream,
		ucPresenceContactEndpoints,
		ucPresenceCurrentLegacyCalendarState,
		ucPresenceNextLegacyCalendarState,
		ucPresenceNextCalendarStateStartTime,
		ucPresenceWorkingHours,
		ucPresenceCapabilityString,
		ucPresenceCapabilities,
		ucPresenceContactType,
		ucPresenceDescription,
		ucPresenceWorkAddress,
		ucPresenceFirstName,
		ucPresenceLastName,
		ucPresenceVoiceMemo,
		ucPresenceWorkPhoneNumber,
		ucPresenceHomePhoneNumber,
		ucPresenceCellPhoneNumber,
		ucPresenceOtherPhoneNumber,
		/// <summary>
		/// This marker sits mid-list, so it still occupies a value and every member after it is
		/// numbered past it.
		/// </summary>
		ucContactInformationTypeMax_W14,
		ucPresenceCapabilityDetails,
		ucPresenceDefaultNotePublishedTime,
		ucPresenceCurrentCalendarState,
		ucPresenceNextCalendarState,
		ucPresenceAttributionString,
		ucPresenceInstantMessageAddresses,
		ucPresenceIsOutOfOffice,
		ucPresencePersonId,
		ucPresenceDisableAggregation,
		ucPresencePhotoFromPresence,
		ucPresencePhotoFromActiveDirectory,
		ucPresenceHiResolutionPhoto,
		ucContactInformationTypeMax
	}
	[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ContactSubscriptionRefreshRate")]
	public enum ContactSubscriptionRefreshRate
	{
		ucSubscriptionFreshnessNone,
		ucSubscriptionFreshnessLow,
		ucSubscriptionFreshnessHigh
	}
	[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.OIInterface")]
	public enum OIInterface
	{
		/// <summary>
		/// Numbering starts at 1, so 0 is no member, and the Raw selectors jump to 0x100 and 0x101.
		/// </summary>
		oiInterfaceILyncClient = 1,
		oiInterfaceIAutomation,
		oiInterfaceIInteropHelper,
		oiInterfaceILyncClientRaw = 0x100,
		oiInterfaceIAutomationRaw = 0x101
	}
	[ComImport]
	[Guid("6A222195-F65E-467F-8F77-EB180BD85288")]
	[TypeIdentifier]
	public interface IUCOfficeIntegration
	{
		/// <summary>
		/// Calls go through the dispatch ids and BStr marshaling declared here; the runtime
		/// supplies the body, so the method has no managed code.
		/// </summary>
		[DispId(1610743809)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetAuthenticationInfo([In] [MarshalAs(UnmanagedType.BStr)] string _version);

		/// <summary>
		/// Returned as a late-bound IDispatch object; which interface it holds depends on the
		/// selector passed.
		/// </summary>
		[DispId(1610743810)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object GetInterface([In] [MarshalAs(UnmanagedType.BStr)] string _version, [In] OIInterface _interface);
	}
}
