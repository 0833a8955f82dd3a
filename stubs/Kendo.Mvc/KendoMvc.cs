// Stand-in for the main assembly of a UI for ASP.NET MVC distribution. The extension only reads its name, version and
// location (to find the distribution's scripts, styles and editor templates beside it), so it holds no code.
