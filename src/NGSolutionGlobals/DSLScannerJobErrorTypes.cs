/*
 * Lists the reasons a scanner job cannot run, with NoError meaning none. Values follow declared
 * order from 0, so NoError is 8, and default is BTDisableAndConfig rather than NoError.
 */
namespace NGSolutionGlobals
{
    public enum DSLScannerJobErrorTypes
    {
        BTDisableAndConfig,
        BTMultipleScanners,
        ConfigFileInvalidMDF,
        ConfigFileNotFound,
        ConfigFilePasswordProtected,
        DifferentPluginsRequired,
        FailedToReadParameters,
        InstallPlugin,
        NoError,
        PluginNotAvailable,
        RefreshTree,
        ScannerAlreadyLoading,
        ScannerAlreadyRemoved,
        ScannerFormatNotValid,
        ScannersBusy,
        ScannersCannotBeConfigured,
        ScannersIncomaptible,
        ScannersIncomaptibleDowngrade,
        SomeBTScannersNotOfOneModel,
        SomeBTScannersNotSelectedButTobeConfigured
    }
}
