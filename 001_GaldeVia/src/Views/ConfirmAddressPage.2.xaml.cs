namespace GaldeVia.Views {
    public partial class ConfirmAddressPage {
    }
}
