-- Server-driven settings the C# side reads (SystemConfig) and the login screen writes.
return {
    behead_amount = 3,
    behead_param = 0.1,
    isOpenPM = 0,
    SeverUrl = '',
}
