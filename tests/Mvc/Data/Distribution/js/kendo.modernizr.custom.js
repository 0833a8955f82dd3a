/* Stand-in distribution script kendo.modernizr.custom.js */
