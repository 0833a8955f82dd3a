// Stand-in for the main assembly of an MVC wrappers distribution. The extension only reads its name, version and
// location (to find the distribution's scripts, styles and editor templates beside it), so it holds no code.
