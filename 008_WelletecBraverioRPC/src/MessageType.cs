/*
 * Names the message kinds, including a package-builder run's stages, cancellation and server
 * events. XMessage.Cast converts a value straight to Interprocess.XmlMessage.Type, so each
 * member's position is the number passed on.
 */
namespace Welletec.BraverioRPC
{
	public enum MessageType
	{
		/// <summary>
		/// Takes value 0 as a placeholder so that real kinds start at 1. Inserting or reordering
		/// members shifts every later number.
		/// </summary>
		__nonUsedFirstType,
		BraverioRpcController_try_create_KServer,
		BraverioRPCServer_version_of_used_ksInvisible,
		BraverioRpcServer_complete_abnormally,
		/// <summary>
		/// This member is fifth, so its value is 4.
		/// </summary>
		KDPackageBuilder,
		KDPackageBuilder_build_start,
		KDPackageBuilder_ballast_register_start,
		KDPackageBuilder_ballast_register_continue,
		KDPackageBuilder_ballast_register_complete,
		KDPackageBuilder_main_kdoc_processing_start,
		KDPackageBuilder_main_kdoc_processing_end,
		KDPackageBuilder_package_intermediate_statistics,
		KDPackageBuilder_KDoc_processing_start,
		KDPackageBuilder_KDoc_processing_complete,
		KDPackageBuilder_NotKDocFile_processing_complete,
		KDPackageBuilder_kdocs_with_ref_on_package_kdocs_find_start,
		KDPackageBuilder_kdocs_with_ref_on_package_kdocs_find_end,
		KDPackageBuilder_Found_kdoc_processing_start,
		KDPackageBuilder_Found_kdoc_processing_result_is_accepted,
		KDPackageBuilder_ext_kdocs_from_found_kdocs_processing_start,
		KDPackageBuilder_ext_kdocs_from_found_kdocs_processing_end,
		KDPackageBuilder_incorrect_characters_in_properties_were_replaced,
		KDPackageBuilder_rebuild_external_reference_start,
		KDPackageBuilder_rebuild_external_reference_kdocs_remaining_number,
		KDPackageBuilder_kdoc_rebuild_external_reference,
		KDPackageBuilder_kdoc_rebuild_external_reference_report,
		KDPackageBuilder_rebuild_external_reference_end,
		KDPackageBuilder_build_report,
		KDPackageBuilder_archive_start,
		KDPackageBuilder_archive_continue,
		KDPackageBuilder_complete_normally,
		KDPackageBuilder_complete_abnormally,
		BackgroundKDPackageBuilder_cancel_build_start,
		BackgroundKDPackageBuilder_cancel_build_wait,
		/// <summary>
		/// With 35 members counted from 0, this end marker is 34, one past the last real kind at
		/// 33.
		/// </summary>
		__nonUsedLastType
	}
}
