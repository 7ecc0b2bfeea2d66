/*
 * Converts the core application-info model into the UI model. Most members are copied directly;
 * the OS version becomes text, and the two architecture values become their names. The nested core
 * account object is rebuilt as a new UI account object. MapToUiAppInfo drives the conversion and
 * calls the two private helpers, and nothing is kept between calls.
 */
using System;
using System.Runtime.InteropServices;
using Belvara.Core.Models;
using Riok.Mapperly.Abstractions;

namespace Belvara.UI.Mapping
{
    [Mapper]
    public sealed partial class AppInfoMapper : BaseMapper
    {
        /// <summary>
        /// The attribute names the same InstalledVersion-to-Version pairing that the hand-written
        /// body below performs.
        /// </summary>
        [MapProperty(
            nameof(AppInfo.InstalledVersion),
            nameof(UI.Models.AppInfo.Version))]
        public UI.Models.AppInfo MapToUiAppInfo(AppInfo appInfo)
        {
            // AccountInfo must not be null: MapToAccountInfo reads its members without a check, so
            // a null account throws a NullReferenceException.
            return new UI.Models.AppInfo
            {
                Version = appInfo.InstalledVersion,
                ReleaseChannel = appInfo.ReleaseChannel,
                InvalidFileNameChars = appInfo.InvalidFileNameChars,
                InvalidPathChars = appInfo.InvalidPathChars,
                OSDescription = appInfo.OSDescription,
                OSVersion = appInfo.OSVersion.ToString(),
                OSArch = MapToString(appInfo.OSArch),
                ProcessArch = MapToString(appInfo.ProcessArch),
                RuntimeIdentifier = appInfo.RuntimeIdentifier,
                HasTakenTour = appInfo.HasTakenTour,
                LaunchInfo = appInfo.LaunchInfo,
                AccountInfo = MapToAccountInfo(appInfo.AccountInfo)
            };
        }

        /// <summary>
        /// Known architectures get a fixed name. Any other value falls back to the enum's ToString,
        /// which gives the member name, or the bare number (for example "99") for an undefined
        /// value.
        /// </summary>
        private string MapToString(Architecture source) => source switch
        {
            Architecture.X86 => "X86",
            Architecture.X64 => "X64",
            Architecture.Arm => "Arm",
            Architecture.Arm64 => "Arm64",
            Architecture.Wasm => "Wasm",
            Architecture.S390x => "S390x",
            Architecture.LoongArch64 => "LoongArch64",
            Architecture.Armv6 => "Armv6",
            Architecture.Ppc64le => "Ppc64le",
            _ => source.ToString(),
        };

        private UI.Models.AccountInfo MapToAccountInfo(Core.Models.AccountInfo source)
        {
            return new UI.Models.AccountInfo
            {
                Email = source.Email,
                Picture = source.Picture,
                Organization = source.Organization,
                JwtId = source.JwtId,
                AccountKind = source.AccountKind,
                SubscriptionPlan = source.SubscriptionPlan,
                Expiry = source.Expiry,
                SignedIn = source.SignedIn,
                GraceBillingPeriodExpiry = source.GraceBillingPeriodExpiry,
                ActivationState = source.ActivationState,
            };
        }
    }
}
