using System.Threading.Tasks;
using GaldeVia.Helpers;
using GaldeVia.Platform;
using Xunit;

namespace GaldeVia.Tests
{
    public class SignInTests : AppTest
    {
    }
}
