/*
 * Builds the faker object that templates use to produce generated sample data. The object is built
 * once per provider instance, when ScribanObject is initialized, and is not rebuilt afterwards.
 * Each entry wraps a Bogus dataset instance in an object made by
 * ScribanObjectBuilder.BuildForMethods, which exposes that dataset's methods.
 */
using Bogus;
using Bogus.DataSets;
using Belvara.Core.Models.Templating;
using Belvara.Core.Resources;
using Scriban.Runtime;

namespace Belvara.Core.Templating.ScribanBelvaraApi;

public class ScribanFakerApiProvider : IScribanApiProvider
{
    public event EventHandler? ScribanObjectChanged;
    public ScribanKey ScribanKey => ScribanKey.Faker;

    public IScriptObject ScribanObject { get; } = BuildFaker();

    private static IScriptObject BuildFaker()
    {
        var obj = new ScribanSuggestionObject
        {
            Details = Strings.Suggestions_Details_Sources_Faker
        };

        // Keys are Faker's property names in lowercase, so nameof(Faker.Address) becomes
        // "address". The backing dataset class may have a different name, as with Image backed by
        // Images, Phone by PhoneNumbers and Random by Randomizer. Using nameof keeps the keys in
        // step with Faker's property names.
        obj.SetValue(
            nameof(Faker.Address).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Address()), true);
        obj.SetValue(
            nameof(Faker.Company).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Company()), true);
        obj.SetValue(nameof(Faker.Date).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Date()), true);
        obj.SetValue(
            nameof(Faker.Finance).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Finance()), true);
        obj.SetValue(nameof(Faker.Hacker).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Hacker()), true);
        obj.SetValue(nameof(Faker.Image).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Images()), true);
        obj.SetValue(
            nameof(Faker.Internet).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Internet()), true);
        obj.SetValue(nameof(Faker.Lorem).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Lorem()), true);
        obj.SetValue(nameof(Faker.Name).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Name()), true);
        obj.SetValue(
            nameof(Faker.Phone).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new PhoneNumbers()), true);
        obj.SetValue(
            nameof(Faker.System).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Bogus.DataSets.System()), true);

        obj.SetValue(
            nameof(Faker.Commerce).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Commerce()), true);
        obj.SetValue(
            nameof(Faker.Database).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Bogus.DataSets.Database()), true);
        obj.SetValue(
            nameof(Faker.Vehicle).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Vehicle()), true);
        obj.SetValue(nameof(Faker.Music).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Music()), true);
        // Randomizer backs the "random" key. As with every entry above, true is passed as the
        // final SetValue argument, which is Scriban's read-only flag.
        obj.SetValue(nameof(Faker.Random).ToLowerInvariant(), ScribanObjectBuilder.BuildForMethods(new Randomizer()), true);

        return obj;
    }
}
