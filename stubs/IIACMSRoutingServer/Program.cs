// Stand-in for the maker's routing server (README, "Native stand-ins"); not the maker's code. The program starts it
// with four arguments (company id, inner port, outer port, device id) and ends it when it exits. The routing client
// in the IIAFmpDevice stand-in answers without a server, so this one only stays alive until it is ended.
System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
